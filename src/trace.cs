/*
 * Appends a timestamped line to a log file in a fixed folder, and does nothing when that folder
 * does not exist.
 */
using System;
using System.IO;
using System.Text;

namespace elronex
{
    class trace
    {
        public static void zap_linia(string tx)
        {
            string path;
            string dir_conv = @"c:\obvavan"; // destination
            if (!Directory.Exists(dir_conv)) return;
            char cr = Convert.ToChar(13);  //CR
            char lf = Convert.ToChar(10);  //LF
            string line_sep = cr.ToString() + lf.ToString(); // linia podzialu vbCrLf
            path = dir_conv + @"\transfer_info.txt";
            if (!File.Exists(path))
            {
                using (FileStream fs = File.Create(path))
                {
                    // The timestamp is DateTime.Now formatted with the current culture's default
                    // format.
                    tx = DateTime.Now.ToString() + " - " + tx + line_sep;
                    Byte[] txt = new UTF8Encoding(true).GetBytes(tx);
                    fs.Write(txt, 0, txt.Length);
                    fs.Close();
                }
            }
            else
            {
                // Each appended entry starts with a line feed after the previous entry's CR LF, so
                // entries are separated by an extra line feed.
                tx = "\n" + DateTime.Now.ToString() + " - " + tx + line_sep;
                StreamWriter sw = File.AppendText(path);
                sw.Write(tx);
                sw.Close();
            }
        }
    }
}
