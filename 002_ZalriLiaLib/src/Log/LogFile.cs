/*
 * Appends one line of text to a named file in the system temp folder, creating the file if it is
 * missing, and reports the outcome as a bool rather than an exception.
 */
namespace ZalriLia.Lib.Log
{
    using API;
    using System.IO;

    public static class LogFile
    {
        public static bool WriteLog(string strFileName, string strMessage)
        {
            try
            {
                FileStream objFilestream = new FileStream($"{Path.GetTempPath()}\\{strFileName}", FileMode.Append, FileAccess.Write);
                StreamWriter objStreamWriter = new StreamWriter(objFilestream);
                objStreamWriter.WriteLine(strMessage);
                objStreamWriter.Close();
                objFilestream.Close();
                return true;
            }
            catch
            {
                // Any exception ends here as false.
                return false;
            }
        }
    }
}
