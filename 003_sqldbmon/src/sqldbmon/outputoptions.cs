/*
 * Exposes the fixed name of the output settings file; instances cannot be created from outside the
 * class, and its constructors and dispose logic do nothing.
 */
using System;

namespace sqldbmon
{
    internal class OutputOptions : IDisposable
    {
        private static string m_OutputOptionsFileName = "output_settings.smn";

        /// <summary>
        /// The file the preferences are kept in, in the application data folder.
        /// </summary>
        internal static string FileName
        {
            get { return m_OutputOptionsFileName; }
        }

        private OutputOptions(OutputOptions o)
        {
        }

        private OutputOptions()
        {
        }

        private void Dispose_Nested()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Nothing is released here; suppressing finalization is all this call does in effect.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
