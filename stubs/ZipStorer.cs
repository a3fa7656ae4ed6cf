// Substituto do ZipStorer (biblioteca de terceiros, sem pacote num registro): só os membros que
// Extrair.UnZip chama, entregando o trabalho ao System.IO.Compression.ZipArchive do framework.
using System.Collections.Generic;

namespace System.IO.Compression
{
    public class ZipStorer
    {
        public class ZipFileEntry
        {
            public string FilenameInZip;
            internal ZipArchiveEntry Entrada;
        }

        private ZipArchive arquivo;

        public static ZipStorer Open(string caminho, FileAccess acesso)
        {
            // Extrair só lê o zip
            return new ZipStorer { arquivo = ZipFile.Open(caminho, ZipArchiveMode.Read) };
        }

        public List<ZipFileEntry> ReadCentralDir()
        {
            List<ZipFileEntry> entradas = new List<ZipFileEntry>();
            foreach (ZipArchiveEntry entrada in arquivo.Entries)
            {
                entradas.Add(new ZipFileEntry { FilenameInZip = entrada.FullName, Entrada = entrada });
            }
            return entradas;
        }

        public bool ExtractFile(ZipFileEntry entrada, string destino)
        {
            // Entradas de pasta terminam em '/': só criam a pasta
            if (entrada.FilenameInZip.EndsWith("/"))
            {
                Directory.CreateDirectory(destino);
                return true;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(destino));
            entrada.Entrada.ExtractToFile(destino, true);
            return File.Exists(destino);
        }

        public void Close()
        {
            arquivo.Dispose();
        }
    }
}
