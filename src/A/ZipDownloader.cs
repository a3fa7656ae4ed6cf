/*
 * Downloads a ZIP asynchronously to a local path and decides whether a new download is needed by
 * checking the local copy against an MD5 published at a second URL. BaixarArquivo stores its
 * WebClient in webClient, and IsDownloading is true while that field is non-null. The field is
 * cleared when the current download completes or is cancelled. TryVerifyIntegrity refuses while a
 * download runs or the file is still held open, then hashes the file and compares it with the
 * remote MD5. PrecisaBaixarArquivo turns this into one yes/no answer.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace A
{
    internal class ZipDownloader : IDisposable
    {
        /// <summary>
        /// Holds only the client of the current download; each BaixarArquivo replaces it, and
        /// DisposeWebClient sets it to null.
        /// </summary>
        private WebClient webClient;
        private readonly string downloadUrl;
        private readonly string md5Url;
        private readonly string localFilePath;

        public ZipDownloader(string downloadUrl, string md5Url, string localFilePath)
        {
            this.downloadUrl = downloadUrl;
            this.md5Url = md5Url;
            this.localFilePath = localFilePath;
        }

        public string DownloadUrl { get { return downloadUrl; } }
        public string Md5Url { get { return md5Url; } }
        public string LocalFilePath { get { return localFilePath; } }
        public bool IsDownloading { get { return webClient != null; } }

        public bool LocalFileExists()
        {
            return File.Exists(LocalFilePath);
        }

        public long GetLocalFileSize()
        {
            // A missing file and an unreadable one both report 0 bytes, which TryVerifyIntegrity
            // treats as a failure.
            if (!LocalFileExists())
                return  0L;

            try
            {
                var file = new FileInfo(LocalFilePath);
                return file.Length;
            }
            catch
            {
                return 0L;
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, putting the reason in errorMessage.
        /// True means the file exists, is non-empty, is not downloading, opens exclusively and has
        /// a computable MD5. That MD5 must also match the remote one when the remote one could be
        /// fetched.
        /// </summary>
        public bool TryVerifyIntegrity(out string errorMessage)
        {
            errorMessage = null;

            if (LocalFileExists() == false)
            {
                errorMessage = "Arquivo local do ZIP não encontrado.";
                return  false;
            }

            if (GetLocalFileSize() <= 0)
            {
                errorMessage = "Arquivo ZIP está vazio ou não pôde ser lido (0 bytes).";
                return  false;
            }

            if (IsDownloading)
            {
                errorMessage = "Download do ZIP ainda está em andamento.";
                return  false;
            }

            if (TryGetExclusiveAccess() == false)
            {
                errorMessage = "Não foi possível obter acesso exclusivo ao ZIP (arquivo ainda sendo escrito / fechamento pendente).";
                return  false;
            }

            string localMd5 = null;
            const int maxAttempts = 3;
            var attempt = 0;
            // Makes up to three hashing attempts with 500 ms pauses between them, so at most about
            // one second of waiting; a null or empty result counts as a failed attempt.
            while (string.IsNullOrEmpty(localMd5) && attempt < maxAttempts)
            {
                attempt++;
                localMd5 = Criptografia.CalcularMd5ArquivoHex(LocalFilePath);
                if (string.IsNullOrEmpty(localMd5) && attempt < maxAttempts)
                {
                    Thread.Sleep(500);
                }
            }

            if (string.IsNullOrEmpty(localMd5))
            {
                errorMessage = "Não foi possível calcular o MD5 do arquivo baixado.";
                return  false;
            }

            string remoteMd5;
            // When the remote MD5 cannot be fetched or is malformed, no comparison is made and the
            // file is accepted on the local checks alone.
            if (TryGetRemoteMd5(out remoteMd5))
            {
                // Case is ignored, so an uppercase local hex string still matches the lowercased
                // remote one.
                if (!string.Equals(localMd5, remoteMd5, StringComparison.OrdinalIgnoreCase))
                {
                    errorMessage = "MD5 do arquivo baixado não confere com o esperado.";
                    return  false;
                }
            }

            return true;
        }

        /// <summary>
        /// Opening with FileShare.None succeeds only while no other handle to the file is open, for
        /// example the writer still finishing the download.
        /// </summary>
        private bool TryGetExclusiveAccess()
        {
            const int maxAttempts = 3;
            var attempt = 0;
            while (attempt < maxAttempts)
            {
                try
                {
                    using (File.Open(LocalFilePath, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        return  true;
                    }
                }
                catch (IOException)
                {
                    // An IOException, typically a sharing violation, is retried up to three
                    // attempts with 500 ms waits between them; any other exception, such as denied
                    // access, returns false at once.
                    attempt++;
                    if (attempt < maxAttempts)
                        Thread.Sleep(500);
                }
                catch
                {
                    return  false;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true only with a 32-character lowercase hex string in md5Hex. An empty URL, a
        /// network error, a 30-second timeout or a body of any other shape all give false.
        /// </summary>
        public bool TryGetRemoteMd5(out string md5Hex)
        {
            md5Hex = null;

            if (string.IsNullOrWhiteSpace(Md5Url))
                return  false;

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(Md5Url);
                request.Timeout = 30000;
                request.ReadWriteTimeout = 30000;
                request.UserAgent = "ConnectionSuporte";

                var proxy = WebRequest.DefaultWebProxy;
                if (proxy != null)
                {
                    proxy.Credentials = CredentialCache.DefaultCredentials;
                    request.Proxy = proxy;
                }

                using (var response = request.GetResponse())
                using (var responseStream = response.GetResponseStream())
                using (var reader = new StreamReader(responseStream))
                {
                    var text = reader.ReadToEnd().Trim();

                    // For bodies of the form "hash filename", only the text before the first space
                    // is kept; tabs are not split on, so a tab-separated body does not match the
                    // pattern below.
                    if (text.Contains(" "))
                        text = text.Split((new[] {' '}))[0].Trim();

                    text = text.ToLowerInvariant();

                    if (!Regex.IsMatch(text, "^[0-9a-f]{32}$"))
                        return  false;

                    md5Hex = text;
                    return  true;
                }
            }
            catch (WebException webEx)
            {
                if (webEx.Status == WebExceptionStatus.Timeout)
                    return  false;

                return  false;
            }
            catch
            {
                return  false;
            }
        }

        /// <summary>
        /// True when the file is missing or fails any check of TryVerifyIntegrity, which includes a
        /// download still running or the file still locked.
        /// </summary>
        public bool PrecisaBaixarArquivo()
        {
            if (LocalFileExists() == false)
                return  true;

            string _;
            if (TryVerifyIntegrity(out _))
                return  false;

            return  true;
        }

        public void BaixarArquivo(DownloadProgressChangedEventHandler progressHandler, AsyncCompletedEventHandler completedHandler)
        {
            // Any earlier download is cancelled and its client released first, so one instance
            // runs at most one download at a time.
            CancelarDownload();

            EnsureDirectoryExists(LocalFilePath);

            webClient = CreateWebClient();

            if (progressHandler != null)
                webClient.DownloadProgressChanged += progressHandler;

            if (completedHandler != null)
                webClient.DownloadFileCompleted += completedHandler;

            // Handlers run in subscription order, so the caller's completed handler runs before
            // this one releases the client and still sees IsDownloading as true.
            webClient.DownloadFileCompleted += OnDownloadFileCompleted;

            // Returns at once and reports progress and completion later through the handlers; the
            // Uri constructor throws here if DownloadUrl is malformed.
            webClient.DownloadFileAsync(new Uri(DownloadUrl), LocalFilePath);
        }

        /// <summary>
        /// Does nothing when no download is running. Otherwise it asks the client to stop, logs any
        /// error from that, and releases it without waiting for its completion event.
        /// </summary>
        public void CancelarDownload()
        {
            if (webClient != null)
            {
                try
                {
                    webClient.CancelAsync();
                }
                catch (Exception ex)
                {
                    LogExcecao.Registrar(ex);
                }

                DisposeWebClient();
            }
        }

        private void OnDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Só o download atual libera o cliente; o aviso de um cliente já cancelado chega depois
            if (ReferenceEquals(sender, webClient))
            {
                DisposeWebClient();
            }
        }

        private void DisposeWebClient()
        {
            if (webClient != null)
            {
                try
                {
                    webClient.Dispose();
                }
                catch (Exception ex)
                {
                    LogExcecao.Registrar(ex);
                }

                webClient = null;
            }
        }

        /// <summary>
        /// Creates the target file's parent folder when it is missing; errors are logged and
        /// swallowed, and the download is started anyway.
        /// </summary>
        private static void EnsureDirectoryExists(string filePath)
        {
            try
            {
                var dir = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
            }
            catch (Exception ex)
            {
                LogExcecao.Registrar(ex);
            }
        }

        /// <summary>
        /// Each download gets a new client that uses the system default proxy with the current
        /// user's credentials and the same User-Agent as the MD5 request.
        /// </summary>
        private static WebClient CreateWebClient()
        {
            var wc = new WebClient();

            var proxy = WebRequest.DefaultWebProxy;
            if (proxy != null)
            {
                proxy.Credentials = CredentialCache.DefaultCredentials;
                wc.Proxy = proxy;
            }

            wc.Headers.Add("User-Agent", "ConnectionSuporte");
            return wc;
        }

        /// <summary>
        /// Only cancels a running download, so the instance can still start another one afterwards.
        /// </summary>
        public void Dispose()
        {
            CancelarDownload();
        }
    }
}
