/*
 * Copies files out to disk: an embedded resource of the running assembly to a file, and the
 * entries of a ZIP into a folder through ZipStorer.
 */
using A;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;

namespace Suporte
{
    public static class Extrair
    {
        /// <summary>
        /// Overwrites any existing file of that name; a missing resource or a failed copy is logged
        /// and returns false.
        /// </summary>
        public static bool Recurso(string resourceName, string fileName)
        {
            try
            {
                using (Stream recurso = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                using (FileStream destino = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    recurso.CopyTo(destino);
                }
            }
            catch (Exception ex)
            {
                // Falha na leitura ou escrita: o arquivo vazio ou parcial não vale como cópia
                LogExcecao.Registrar(ex);
                return false;
            }

            return File.Exists(fileName);
        }

        public static void UnZip(string zipFile, string folderPath)
        {
            ZipStorer zip = ZipStorer.Open(zipFile, FileAccess.Read);

            try
            {
                // The trailing separator stops a sibling such as "C:\destX" from passing the
                // prefix check meant for "C:\dest".
                string pastaBase = Path.GetFullPath(folderPath + "/");

                List<ZipStorer.ZipFileEntry> dir = zip.ReadCentralDir();
                foreach (ZipStorer.ZipFileEntry entry in dir) {
                    string destino = Path.GetFullPath(folderPath + "/" + entry.FilenameInZip);
                    // Entries whose resolved path falls outside folderPath, such as "../x.exe",
                    // are skipped without notice; the comparison ignores case.
                    if (!destino.StartsWith(pastaBase, StringComparison.OrdinalIgnoreCase))
                        continue;
                    zip.ExtractFile(entry, destino);
                }
            }
            finally
            {
                // The archive is closed even when an extraction throws, and that exception still
                // reaches the caller.
                zip.Close();
            }
        }

    }
}
