/*
 * Drives SqlMonDisplayControl directly, with no MainForm and no live client, by calling its
 * registration and dispatch methods with pinned strings. It checks four things: events for a
 * registered pid land in that pid's tab, an unregistered pid gets no text, server events go to the
 * session whose id they carry, and a paused tab keeps later events out.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static sqldbmon.Tests.MonitorTestEnvironment;

namespace sqldbmon.Tests
{
    /// <summary>
    /// SqlMonDisplayControl's routing of events to tabs by pid and to sessions by session id.
    /// </summary>
    public class DisplayControlTests : MonitorTestEnvironment
    {
        [Fact]
        public unsafe void EventsGoToTheirPidsTabAndSessionUnlessPausedOrUnknown()
        {
            SqlMonDisplayControl display = new SqlMonDisplayControl();
            // fixed pins the literals so RegisterProcess can take char pointers; they are valid
            // only inside this block, so every registration happens here.
            fixed (char* client = "client")
            fixed (char* server = "server")
            {
                display.RegisterProcess(client, 10, sm_clienttype_e.clt_client);
                display.RegisterProcess(server, 20, sm_clienttype_e.clt_server);
                // A second registration of the same pid and name reuses its tab.
                display.RegisterProcess(client, 10, sm_clienttype_e.clt_client);
            }
            // Three registrations but two tabs: the repeat for pid 10 adds none.
            Assert.Equal(2, Get<TabControl>(display, "tbcHost").TabCount);

            display.DispatchEventStart(10, 0);
            display.DispatchCapturedEvent("SELECT", 10, 0, 0, 0);
            display.DispatchEventEnd(10, 0);
            display.DispatchCapturedEvent("lost", 30, 2, 0, 0);
            // The start, event and end calls together give a rule of 80 dashes, the statement, and
            // an empty line. Carriage returns are stripped so only newlines are compared.
            Assert.Equal(new string('-', 80) + "\nSELECT\n\n", display.GetOutputText(10).Replace("\r", ""));
            // Pid 30 was never registered, so its event shows up nowhere.
            Assert.Equal(string.Empty, display.GetOutputText(30));

            // The server was registered second, so its page is index 1, and that page holds
            // exactly one control.
            OraSrvOutputControl sessions = (OraSrvOutputControl)Get<TabControl>(display, "tbcHost").TabPages[1].Controls.Cast<Control>().Single();
            sessions.RegisterSession(1, 1, 1, "A", "m", "a", "p", "o", new DateTime(2026, 1, 1), true);
            sessions.RegisterSession(2, 2, 2, "B", "m", "a", "p", "o", new DateTime(2026, 1, 2), true);
            // The last argument is the session id: 1 and 2 reach their registered sessions' texts,
            // while session 3 has none and appears in neither.
            display.DispatchCapturedEvent("one", 20, 2, 0, 1);
            display.DispatchCapturedEvent("two", 20, 2, 0, 2);
            display.DispatchCapturedEvent("none", 20, 2, 0, 3);
            TextControlMap map = Get<TextControlMap>(sessions, "m_TextControlMap");
            Assert.Equal("one", map.FindTextCtrl(1).GetOutputText());
            Assert.Equal("two", map.FindTextCtrl(2).GetOutputText());
            // The server tab shows its first session.
            Assert.Equal("one", display.GetOutputText(20));

            // Tab 0 is selected before toggling, and the pause is then checked on pid 10.
            Get<TabControl>(display, "tbcHost").SelectedIndex = 0;
            display.ToggleOutput();
            Assert.True(display.OutputPaused());
            display.DispatchEventStart(10, 0);
            display.DispatchCapturedEvent("paused", 10, 2, 0, 0);
            Assert.DoesNotContain("paused", display.GetOutputText(10));
            // Substring(81) skips the first rule and its newline (80 dashes plus one character),
            // so any dash after that would come from the start event sent while paused.
            Assert.DoesNotContain("-", display.GetOutputText(10).Substring(81));
        }
    }
}
