/*
 * Builds a support bundle on a worker thread. ThreadEntryPoint walks the SbStep values in order,
 * CollectStep adds each step's files to one list, and the list is zipped into m_ZipFileName only
 * when no step failed and no cancel arrived. Progress and the final SbCode reach the dialog
 * through BeginInvoke, while the output of monitored processes is fetched with a blocking Invoke.
 * A native failure arrives in win32_errdesc_t, becomes an IOException and ends the run as a bundle
 * error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;

namespace sqldbmon
{
    /// <summary>
    /// The bundle's steps, in the order the dialog's labels show them.
    /// </summary>
    public enum SbStep
    {
        /// <summary>
        /// Enum.GetValues returns values in numeric order, so this declaration order is the run
        /// order and the int each progress callback receives.
        /// </summary>
        sbsProcessInformation,
        sbsMemoryDumps,
        sbsLogFiles,
        sbsCoreDumps
    }

    /// <summary>
    /// How a generation ended; any code other than success or bundle error is a cancel.
    /// </summary>
    public enum SbCode
    {
        sbcSUCCESS,
        sbcBUNDLEERROR,
        sbcCANCELLED
    }

    public partial class SupportBundleDlg
    {
        /// <summary>
        /// Runs on the generation thread: each step is reported on the UI thread as it starts and
        /// finishes, a pending cancel stops between steps, and the zip is written last.
        /// </summary>
        private unsafe void ThreadEntryPoint()
        {
            SbCode result = SbCode.sbcSUCCESS;
            List<string> files = new List<string>();
            try
            {
                foreach (SbStep step in Enum.GetValues(typeof(SbStep)))
                {
                    if (m_CancelPending)
                    {
                        result = SbCode.sbcCANCELLED;
                        break;
                    }
                    // BeginInvoke queues these callbacks without waiting for the UI thread.
                    BeginInvoke(new SupportBundleProgressDelegate(StepStarted), (int)step);
                    CollectStep(step, files);
                    BeginInvoke(new SupportBundleProgressDelegate(StepFinished), (int)step);
                }

                // Catches a cancel that arrived during the last step, so no zip is written for it.
                if (result == SbCode.sbcSUCCESS && m_CancelPending)
                {
                    result = SbCode.sbcCANCELLED;
                }
                if (result == SbCode.sbcSUCCESS)
                {
                    // Create mode fails if the zip already exists, which ends as a bundle error.
                    // Entries use the file name alone.
                    using (ZipArchive zip = ZipFile.Open(m_ZipFileName, ZipArchiveMode.Create))
                    {
                        foreach (string file in files)
                        {
                            zip.CreateEntryFromFile(file, Path.GetFileName(file));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure throws away the collected list, and only its message is kept for the
                // dialog.
                m_GenerationMessage = e.Message;
                result = SbCode.sbcBUNDLEERROR;
            }

            // Posted on every path, so the dialog always receives an outcome.
            BeginInvoke(new SupportBundleFinishedDelegate(GenerationFinished), (int)result);
        }

        private unsafe void CollectStep(SbStep step, List<string> files)
        {
            win32_errdesc_t error;
            switch (step)
            {
                case SbStep.sbsProcessInformation:
                    fixed (char* fileName = m_ProcessesFileName)
                    {
                        if (global::Module1.save_process_list(fileName, m_ProcList, (uint)m_ProcCount, &error) == 0)
                        {
                            throw new IOException(new string(error.message));
                        }
                    }
                    files.Add(m_ProcessesFileName);
                    for (int i = 0; i < m_ProcCount; i++)
                    {
                        sm_procentry_t* entry = m_ProcList + i;
                        if (entry->monitoring != 0)
                        {
                            // Invoke runs the callback on the UI thread and waits for its string,
                            // the monitored process's output looked up by pid.
                            string output = (string)Invoke(m_OutputCallback, (int)entry->pid);
                            // For example, binary app.exe with pid 1234 gives
                            // app.exe_1234_output.sql in the target folder.
                            string outputFile = string.Format("{0}/{1}_{2}_output.sql", m_TargetDir, new string(entry->binary), entry->pid);
                            File.WriteAllText(outputFile, output);
                            files.Add(outputFile);
                        }
                    }
                    break;

                case SbStep.sbsMemoryDumps:
                    for (int i = 0; i < m_ProcCount; i++)
                    {
                        sm_procentry_t* entry = m_ProcList + i;
                        // A failed dump of any one monitored process aborts the whole bundle.
                        if (entry->monitoring != 0 && global::Module1.pcbs_dump_core(entry, &error) == 0)
                        {
                            throw new IOException(new string(error.message));
                        }
                    }
                    // Dumps whose normalized path contains "support" belong to this step and the
                    // core-dump step takes the other .dmp files, so each .dmp lands in one step
                    // only; extension checks are case-sensitive.
                    files.AddRange(FilesInTarget(path => Path.GetExtension(path) == ".dmp" && path.Contains("support")));
                    break;

                case SbStep.sbsLogFiles:
                    files.AddRange(FilesInTarget(path => Path.GetExtension(path) == ".log" || Path.GetExtension(path) == ".smn"));
                    break;

                case SbStep.sbsCoreDumps:
                    files.AddRange(FilesInTarget(path => Path.GetExtension(path) == ".dmp" && !path.Contains("support")));
                    break;
            }
        }

        /// <summary>
        /// The target folder's files whose normalized name passes the test.
        /// </summary>
        private List<string> FilesInTarget(Predicate<string> test)
        {
            List<string> found = new List<string>();
            foreach (string file in Directory.GetFiles(m_TargetDir))
            {
                // The test sees the normalized path, but the original path is kept for zipping.
                if (test(NormalizePath(file)))
                {
                    found.Add(file);
                }
            }
            return found;
        }
    }
}
