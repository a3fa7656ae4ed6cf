using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace A
{
    internal static class Criptografia
    {
        // MD5 do arquivo em hexadecimal minúsculo; null quando o arquivo não pode ser lido
        public static string CalcularMd5ArquivoHex(string caminho)
        {
            try
            {
                using (MD5 md5 = MD5.Create())
                using (FileStream arquivo = File.OpenRead(caminho))
                {
                    StringBuilder hex = new StringBuilder();
                    foreach (byte b in md5.ComputeHash(arquivo))
                    {
                        hex.Append(b.ToString("x2"));
                    }
                    return hex.ToString();
                }
            }
            catch (Exception ex)
            {
                LogExcecao.Registrar(ex);
                return null;
            }
        }
    }
}
