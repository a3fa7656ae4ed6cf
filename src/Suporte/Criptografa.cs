/*
 * Encrypts and decrypts strings with TripleDES (ECB mode, PKCS7 padding), converting between UTF-8
 * text and Base64. Both methods build the cipher through CriarAlgoritmo with the same fixed key,
 * so a string only comes back unchanged when the same usarHash value is used on both sides.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Suporte
{
    // Criptografia simétrica do protocolo do web service: texto -> Base64 e volta
    public static class Criptografa
    {
        private const string chave = "SuporteValmelorChave2026";

        public static string Criptografar(string texto, bool usarHash)
        {
            byte[] dados = Encoding.UTF8.GetBytes(texto);
            using (TripleDES algoritmo = CriarAlgoritmo(usarHash))
            using (ICryptoTransform cifra = algoritmo.CreateEncryptor())
            {
                // PKCS7 pads to 8-byte blocks, so a 5-byte text becomes 8 bytes, which is 12
                // Base64 characters.
                return Convert.ToBase64String(cifra.TransformFinalBlock(dados, 0, dados.Length));
            }
        }

        public static string Descriptografar(string texto, bool usarHash)
        {
            // Resposta nula do serviço (nada encontrado) continua nula
            if (texto == null)
            {
                return null;
            }
            // Text that is not valid Base64 throws here, before any decryption.
            byte[] dados = Convert.FromBase64String(texto);
            using (TripleDES algoritmo = CriarAlgoritmo(usarHash))
            using (ICryptoTransform cifra = algoritmo.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(cifra.TransformFinalBlock(dados, 0, dados.Length));
            }
        }

        // usarHash: a chave de 3DES é o MD5 da chave; senão, os próprios bytes dela
        private static TripleDES CriarAlgoritmo(bool usarHash)
        {
            byte[] bytesChave = Encoding.UTF8.GetBytes(chave);
            if (usarHash)
            {
                using (MD5 md5 = MD5.Create())
                {
                    // MD5 gives 16 bytes, which makes a two-key TripleDES key.
                    bytesChave = md5.ComputeHash(bytesChave);
                }
            }
            TripleDES algoritmo = TripleDES.Create();
            algoritmo.Key = bytesChave;
            // ECB uses no IV, so the same text and flag always give the same output.
            algoritmo.Mode = CipherMode.ECB;
            algoritmo.Padding = PaddingMode.PKCS7;
            return algoritmo;
        }
    }
}
