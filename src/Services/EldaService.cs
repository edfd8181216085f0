using System.Diagnostics;
using System.Net;
using FluentFTP;

namespace EldaFtpClient.App.Services;

/// <summary>
/// Encapsulates FTPS communication logic with the ELDA FTPS server.
/// </summary>
public class EldaService
{
    /// <summary>
    /// Attempts to fetch elda.ret after each upload. With the 1 s delay, a file that never appears
    /// costs about 3 s, because the sleep also follows the last attempt.
    /// </summary>
    public const int MaxRetries = 3;
    public const int DelayBetweenRetriesSeconds = 1;

    /// <summary>
    /// Uploads multiple files, triggers logic, and downloads the resulting elda.ret and output files.
    /// Fully reuses the established connection.
    /// </summary>
    /// <param name="host">The FTP host.</param>
    /// <param name="port">The FTP port.</param>
    /// <param name="username">The FTP username.</param>
    /// <param name="sha512Hash">The SHA-512 hash of the password.</param>
    /// <param name="filePaths">A collection of local paths to the files to upload.</param>
    /// <param name="outputDir">The local directory where results should be downloaded.</param>
    /// <param name="logger">Optional callback progress to report status and results.</param>
    /// <param name="progressPercentage">Optional callback progress to report the completion percentage (0-100).</param>
    /// <returns>A dictionary mapping upload input file path to a list of downloaded output file paths.</returns>
    public Dictionary<string, List<string>> ProcessFiles(
        string host, int port, string username, string sha512Hash, IEnumerable<string> filePaths, string outputDir,
        IProgress<string>? logger = null, IProgress<int>? progressPercentage = null)
    {
        // Missing or overlong inputs get no key. Inputs whose upload or retrieval fails still get
        // a key, possibly with an empty list. A path listed twice keeps only its last entry.
        var results = new Dictionary<string, List<string>>();

        // Materialised once so that Count and indexing do not enumerate the source again.
        var fileList = filePaths.ToList();
        if (fileList.Count == 0)
        {
            logger?.Report("No files provided to process.");
            return results;
        }

        logger?.Report($"Starting process for {fileList.Count} file(s).");

        // One connection serves every file, and using disposes it on every return path.
        using var client = InitiateClient(host, port, username, sha512Hash, logger);
        if (client == null || !client.IsConnected)
        {
            logger?.Report("Failed to establish FTP connection.");
            return results;
        }

        for (int idx = 0; idx < fileList.Count; idx++)
        {
            // Report progress percentage (0% to 100%)
            int percent = (int)(((double)idx / fileList.Count) * 100);
            progressPercentage?.Report(percent);

            string currentInputPath = fileList[idx];
            if (!File.Exists(currentInputPath))
            {
                logger?.Report("File not found: " + currentInputPath);
                continue;
            }

            var fileToUpload = new FileInfo(currentInputPath);
            // The limit applies to the file name only, not the full path.
            if (fileToUpload.Name.Length > 255)
            {
                logger?.Report("Filename too long (max. 255 characters): " + fileToUpload.Name);
                continue;
            }

            var allDownloadedFilesForInput = new List<string>();
            // Starts true so that the loop body runs at least once.
            bool limitReached = true;
            bool abort = false;

            // Repeat logic if elda.ret contains 200 lines or more
            while (limitReached && !abort)
            {
                logger?.Report("Processing file: " + fileToUpload.Name);

                // 1. Upload and retrieve elda.ret
                var retFile = UploadAndRetrieveRet(fileToUpload, client, outputDir, logger);
                if (retFile == null)
                {
                    logger?.Report("Failed uploading file '" + fileToUpload.Name + "' or retrieving 'elda.ret'. Skipping.");
                    abort = true;
                    break;
                }

                // 2. Check if loop repeat is needed
                try
                {
                    int lineCount = File.ReadLines(retFile.FullName).Count();
                    logger?.Report($"Retrieved 'elda.ret' contains {lineCount} lines.");
                    // 200 lines or more triggers another pass; 199 lines ends the loop after this
                    // pass's downloads.
                    limitReached = lineCount >= 200;

                    if (limitReached)
                    {
                        logger?.Report("Line limit (>= 200) reached. Repeating check loop...");
                    }
                }
                catch (Exception ex)
                {
                    logger?.Report("Failed to read 'elda.ret': " + ex.Message);
                    // Leaves the loop, but downloads from earlier passes are still recorded below.
                    break;
                }

                // 3. Process downloads listed in elda.ret
                logger?.Report("Retrieving target output files listed in 'elda.ret'...");
                var downloadedFiles = RetrieveRetContentFiles(client, retFile, outputDir, logger);

                // An empty result ends the loop even while limitReached is true.
                if (downloadedFiles == null || downloadedFiles.Count == 0)
                {
                    logger?.Report("No results found or downloaded for this file.");
                    abort = true;
                    break;
                }

                logger?.Report($"Successfully downloaded {downloadedFiles.Count} target file(s) for {fileToUpload.Name}.");
                allDownloadedFilesForInput.AddRange(downloadedFiles.Select(f => f.FullName));
            }

            results[currentInputPath] = allDownloadedFilesForInput;
        }

        // Final 100% report and clean disconnect
        progressPercentage?.Report(100);
        // Only reached when the connection was established.
        client.Disconnect();
        logger?.Report("FTP session disconnected cleanly.");

        return results;
    }


    /// <summary>
    /// Tests the connection to the specified FTPS server.
    /// </summary>
    /// <param name="host">Target server hostname.</param>
    /// <param name="port">FTP port number.</param>
    /// <param name="username">The username.</param>
    /// <param name="sha512Hash">The SHA-512 hash of the password.</param>
    /// <param name="logger">Optional status logger.</param>
    /// <returns>0 if the connection succeeded, otherwise -1.</returns>
    public int testConnection(
        string host, int port, string username, string sha512Hash,
        IProgress<string>? logger = null)
    {
        using var client = InitiateClient(host, port, username, sha512Hash, logger);
        if (client == null || !client.IsConnected)
        {
            logger?.Report("Failed to establish FTP connection.");
            return -1;
        }

        logger?.Report("FTP connection test successful.");
        client.Disconnect();
        return 0;
    }

    /// <summary>
    /// Whether the host is the ELDA testserver ftps-test.elda.at.
    /// </summary>
    public static bool IsTestServer(string? host)
    {
        // Null yields false. Surrounding whitespace and letter case are ignored.
        return host?.Trim().Equals("ftps-test.elda.at", StringComparison.OrdinalIgnoreCase) == true;
    }

    /// <summary>
    /// Configures and connects an FTPS client optimized for the ELDA testserver.
    /// </summary>
    /// <param name="host">Target server hostname.</param>
    /// <param name="port">FTP port number.</param>
    /// <param name="username">The username.</param>
    /// <param name="sha512Hash">The SHA-512 hash of the password.</param>
    /// <param name="logger">Optional status logger.</param>
    /// <returns>A connected FtpClient, or null on failure.</returns>
    private static FtpClient? InitiateClient(
        string host, int port, string username, string sha512Hash,
        IProgress<string>? logger)
    {
        try
        {
            logger?.Report($"Connecting to FTPS server {host}:{port}...");

            // ELDA uses the SHA-512 hash as the login password
            var credentials = new NetworkCredential(username, sha512Hash);
            var client = new FtpClient(host, credentials, port);

            // Certificate validation is relaxed only for the test host; every other host keeps the
            // default check.
            client.Config.ValidateAnyCertificate = IsTestServer(host); // Required for the testserver only
            // Explicit mode connects in plain text and then upgrades the control connection with
            // AUTH TLS.
            client.Config.EncryptionMode = FtpEncryptionMode.Explicit;
            client.Config.DataConnectionEncryption = true;
            client.Config.DataConnectionType = FtpDataConnectionType.PASVEX; // Passive mode using the control connection's host
            client.Config.CheckCapabilities = false;
            client.Config.ListingCustomParser = null;
            client.Config.ListingParser = FtpParser.Auto;
            client.Config.UploadDataType = FtpDataType.Binary;

            // Connect throws on failure. The catch turns any exception into null, so callers only
            // check for null and IsConnected.
            client.Connect();
            logger?.Report("FTPS connection established successfully.");
            return client;
        }
        catch (Exception ex)
        {
            logger?.Report("FTPS Connection failure: " + ex.Message);

            return null;
        }
    }

    /// <summary>
    /// Uploads the specified file and attempts to download "elda.ret" with dynamic retry logic.
    /// </summary>
    /// <param name="file">The local file to upload.</param>
    /// <param name="ftpClient">The active FTPS client connection.</param>
    /// <param name="outputDir">Local directory where elda.ret should be saved.</param>
    /// <param name="logger">Optional progress log reporter.</param>
    /// <returns>The local elda.ret FileInfo instance on success, otherwise null.</returns>
    private static FileInfo? UploadAndRetrieveRet(FileInfo file, FtpClient ftpClient, string outputDir, IProgress<string>? logger)
    {

        // 1. Upload the file
        try
        {
            logger?.Report("Uploading " + file.Name + " via raw stream...");

            // Open the local file and a writable stream to the FTP server
            using var inputStream = file.OpenRead();
            // Stored remotely under the bare file name in the server's current directory.
            using var uploadStream = ftpClient.OpenWrite(file.Name, FtpDataType.Binary, true);

            // Copy everything.
            inputStream.CopyTo(uploadStream);

            logger?.Report("Upload completed: " + file.Name);
        }
        catch (Exception ex)
        {
            logger?.Report("Failed to upload file: " + ex.Message);
            logger?.Report(ex.InnerException?.Message ?? "No inner exception.");

            return null;
        }

        // 2. Download "elda.ret" with dynamic retry loop
        Directory.CreateDirectory(outputDir);
        string localRetPath = Path.Combine(outputDir, "elda.ret");
        bool retrieved = false;

        for (int attempt = 0; attempt < MaxRetries; attempt++)
        {
            logger?.Report($"Attempting to download 'elda.ret' via raw stream (Attempt {attempt + 1}/{MaxRetries})...");

            try
            {
                // Open a binary byte stream for reading "elda.ret" (no restart offset)
                using var remoteStream = ftpClient.OpenRead("elda.ret", FtpDataType.Binary, 0, true);

                // Open a local file to write the bytes to
                using var localStream = File.Create(localRetPath);

                // Pipe the bytes manually
                remoteStream.CopyTo(localStream);

                logger?.Report("'elda.ret' downloaded successfully.");
                retrieved = true;
                break;
            }
            catch (Exception ex)
            {
                // Remove a partially written local file before retrying
                if (File.Exists(localRetPath))
                {
                    try { File.Delete(localRetPath); } catch { }
                }

                logger?.Report($"({attempt + 1}/{MaxRetries}) 'elda.ret' not ready yet ({ex.Message}), retrying in {DelayBetweenRetriesSeconds}s...");
                // Blocks the calling thread for the delay, including after the final attempt.
                Thread.Sleep(TimeSpan.FromSeconds(DelayBetweenRetriesSeconds));
            }
        }

        if (!retrieved)
        {
            logger?.Report("Failed to retrieve 'elda.ret' after maximum retries.");
            return null;
        }

        return new FileInfo(localRetPath);
    }

    /// <summary>
    /// Parses the filenames listed in elda.ret and downloads them from the server's current directory.
    /// </summary>
    /// <param name="ftpClient">The active FTPS client connection.</param>
    /// <param name="retFile">The local elda.ret file list.</param>
    /// <param name="outputDir">Local output directory where target results should be downloaded.</param>
    /// <param name="logger">Optional progress log reporter.</param>
    /// <returns>A list of downloaded target FileInfo objects, or null if elda.ret cannot be read.</returns>
    private static List<FileInfo>? RetrieveRetContentFiles(FtpClient ftpClient, FileInfo retFile, string outputDir, IProgress<string>? logger)
    {
        // Each non-blank line is a remote path. Per-file failures are logged and skipped, so the
        // result can be shorter than elda.ret.
        var downloadedFileList = new List<FileInfo>();
        string[] retLines;

        try
        {
            retLines = File.ReadAllLines(retFile.FullName);
        }
        catch (Exception ex)
        {
            logger?.Report(retFile.FullName + " could not be read: " + ex.Message);

            return null;
        }

        // Download all files listed in elda.ret
        foreach (string rawLine in retLines)
        {
            // Trim also removes stray carriage returns and blanks around the name.
            string file = rawLine.Trim();
            if (string.IsNullOrEmpty(file))
            {
                continue;
            }

            try
            {
                logger?.Report("Downloading target file: " + file + "...");

                // Only the name part is kept, so equal names from different remote folders
                // overwrite one another locally.
                string localPath = Path.Combine(outputDir, Path.GetFileName(file));
                var status = ftpClient.DownloadFile(localPath, file, FtpLocalExists.Overwrite, FtpVerify.None);

                // Any status other than Success is logged but not included in the returned list.
                if (status == FtpStatus.Success)
                {
                    logger?.Report("Downloaded: " + file);
                    downloadedFileList.Add(new FileInfo(localPath));
                }
                else
                {
                    logger?.Report($"Download status for {file}: {status}");
                }
            }
            catch (Exception ex)
            {
                logger?.Report("Failed to retrieve file " + file + ": " + ex.Message);
            }
        }

        return downloadedFileList;
    }
}
