/*
 * Moves the dialog's check boxes, formatting radio buttons and number style to and from a list of
 * name/value pairs that UIPersistence loads and saves. Check boxes are keyed by their control
 * Name, and the formatting choice by its index in FormattingButtons. Renaming a check box or
 * reordering that array therefore changes how saved files are read.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace sqldbmon
{
    /// <summary>
    /// Reads and writes the preferences the dialog shows, in the file OutputOptions names; a
    /// missing file or value keeps the designer's default.
    /// </summary>
    public partial class OptionsDlg
    {
        private CheckBox[] OptionCheckBoxes()
        {
            return new CheckBox[] { chkTimestamp, chkErrors, chkCommits, chkLogons, chkBinds, chkExecutionTime, chkSpool, chkSubstituteBinds };
        }

        private RadioButton[] FormattingButtons()
        {
            return new RadioButton[] { rbnDontFormat, rbnWordWrap, rbnUseQP5 };
        }

        private void ReadOptions()
        {
            List<KeyValuePair<string, object>> settings = new List<KeyValuePair<string, object>>();
            try
            {
                UIPersistence.LoadSettings(settings, OutputOptions.FileName);
            }
            catch (System.IO.IOException)
            {
                // An IOException leaves every control at its designer value; other exceptions
                // propagate.
                return;
            }

            foreach (KeyValuePair<string, object> setting in settings)
            {
                bool check;
                int index;
                foreach (CheckBox checkBox in OptionCheckBoxes())
                {
                    // Values go through ToString before parsing. Settings are applied in file
                    // order, so a later duplicate key overrides an earlier one.
                    if (setting.Key == checkBox.Name && bool.TryParse(setting.Value.ToString(), out check))
                    {
                        checkBox.Checked = check;
                    }
                }
                // Non-numeric or out-of-range indexes are ignored, including the -1 that
                // WriteOptions saves when no button is checked.
                if (setting.Key == "Formatting" && int.TryParse(setting.Value.ToString(), out index) && index >= 0 && index < FormattingButtons().Length)
                {
                    FormattingButtons()[index].Checked = true;
                }
                if (setting.Key == "OracleNumberStyle" && bool.TryParse(setting.Value.ToString(), out check))
                {
                    // Both buttons are set, so the pair never ends with both checked.
                    rbnOracleStyle.Checked = check;
                    rbnWindowsStyle.Checked = !check;
                }
            }
        }

        private void WriteOptions()
        {
            List<KeyValuePair<string, object>> settings = new List<KeyValuePair<string, object>>();
            foreach (CheckBox checkBox in OptionCheckBoxes())
            {
                settings.Add(new KeyValuePair<string, object>(checkBox.Name, checkBox.Checked));
            }
            // FindIndex gives the checked button's position, for example 2 for rbnUseQP5, or -1
            // when none is checked.
            settings.Add(new KeyValuePair<string, object>("Formatting", System.Array.FindIndex(FormattingButtons(), button => button.Checked)));
            settings.Add(new KeyValuePair<string, object>("OracleNumberStyle", rbnOracleStyle.Checked));
            // ReadOptions never reads this key back.
            settings.Add(new KeyValuePair<string, object>("SpoolFolder", lblLocalAppData.Text));
            try
            {
                UIPersistence.SaveSettings(settings, OutputOptions.FileName);
            }
            catch (System.IO.IOException exc)
            {
                // A save failure is only reported and is not rethrown.
                MessageBox.Show(exc.Message, "Error saving preferences", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
    }
}
