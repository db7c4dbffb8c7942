/*
 * Talks to an FTP server to find remote camera directories and to move small files to and from
 * them. SetServerInfo must run first to store the server Uri and credentials. InitialConnection
 * then uploads a temporary file to the root, lists the root through FtpDirectory and, when
 * DoDirectoryScan is set, scans each listed subdirectory. A subdirectory counts only when that
 * upload succeeds and its listing holds a file named RAPTOR.CFG, in any letter case, that can be
 * opened; its description goes into a RemoteRaptorDirectory kept in m_ValidRaptorSubDirList.
 * Progress goes to trace lines on the active Form1, and the last status or error text stays in
 * m_strErr.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Net;

namespace DraroRio
{
    /// <summary>
    /// Holds the result of one directory listing: subdirectory names and file names, split by the
    /// first character of each listing line, plus the last server status or error text.
    /// </summary>
    class FtpDirectory
    {
        /// <summary>
        /// ctor
        /// </summary>
        public FtpDirectory()
        {
            m_SubDirList = new ArrayList();
            m_FileList = new ArrayList();
            m_strStat = "";
            // The instance must be created while a Form1 is the active form: with no active form
            // the field is null, and with another form type the cast throws.
            m_MainForm = (Form1)Form.ActiveForm;
            
        }
        public ArrayList m_SubDirList;
        public ArrayList m_FileList;
        public string m_strStat;
        public Form1 m_MainForm;
        /// <summary>
        /// Returns null instead of throwing when the request fails with a WebException, leaving the
        /// exception message in m_strStat; other exception types still propagate to the caller.
        /// </summary>
        public FtpWebResponse TryFtpWebResponse(FtpWebRequest Req)
        {
            FtpWebResponse Response=null;

            try
            {
                Response = (FtpWebResponse)Req.GetResponse();
                m_strStat = Response.WelcomeMessage;
            }
            catch( WebException e )
            {
                m_strStat = e.Message;
            }
            return Response;
        }
        /// <summary>
        /// Both lists are cleared first, so after a failed request they stay empty and the false
        /// result is the only signal, with the reason in m_strStat.
        /// </summary>
        public bool LoadDirectory(Uri uriServer, string strSubdir, NetworkCredential FtpNetworkCredential)
        {
            m_SubDirList.Clear();
            m_FileList.Clear();

            //Get the FTP response stream...
            string strUri = uriServer.ToString();
            if (strSubdir.Length > 0)
            {
                strUri += strSubdir + '/';
            }
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(strUri );
            request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
            request.Credentials = FtpNetworkCredential;
            FtpWebResponse response;
            response = TryFtpWebResponse(request);
            if (response == null)
            {
                return false;
            }
            StreamReader sr = new StreamReader(response.GetResponseStream());
            string strLine;
            string strFile;
            int nPos;

            strLine = sr.ReadLine();
            while (strLine != null)
            {
                // Only the text after the last space is taken as the name, e.g. drwxr-xr-x 1 owner
                // group 0 cam1 yields cam1; a name that itself contains spaces keeps only its last
                // word.
                nPos = strLine.LastIndexOf(' ');
                strFile = strLine.Substring(nPos+1, strLine.Length-(nPos+1));
                // A leading d marks a directory in a Unix-style detailed listing; every other
                // line, links included, is treated as a file.
                if (strLine.StartsWith("d"))
                {
                    // The self and parent entries are dropped so that the later subdirectory scan
                    // does not revisit the current or parent directory.
                    if (strFile.CompareTo(".") != 0 && strFile.CompareTo("..") != 0)
                    {
                        m_SubDirList.Add(strFile);
                    }
                }
                else
                {
                    m_FileList.Add(strFile);
                }
                strLine = sr.ReadLine();
                
     
            }
            sr.Close();
            response.Close();
            return true;
        
        }
    };
    /// <summary>
    /// Result of scanning one subdirectory; the defaults (. as the name, empty strings otherwise)
    /// stay in place when no config file is found.
    /// </summary>
    class RemoteRaptorDirectory
    {
        /// <summary>
        /// ctor
        /// </summary>
        public RemoteRaptorDirectory()
        {
            m_SubdirName = ".";
            m_LiteralRaptorCfgName = "";
            m_CamDescrip = "";
        }
        public string m_SubdirName;
        public string m_LiteralRaptorCfgName;
        public string m_CamDescrip;

    };
    /// <summary>
    /// The caller sets DoDirectoryScan before InitialConnection to get the subdirectory scan; as a
    /// bool field it starts false.
    /// </summary>
    class CotaInterface
    {
        public bool DoDirectoryScan;
        private Uri m_FtpServer;
        private NetworkCredential m_FtpNetworkCredential;
        public FtpDirectory m_CurrFtpDir;
        public ArrayList m_ValidRaptorSubDirList;
        public Form1 m_MainForm;
        public string m_strErr;
        private string m_FtpUser = "";
        private string m_FtpPw = "";

        public CotaInterface()
        {
            m_CurrFtpDir = new FtpDirectory();
            m_ValidRaptorSubDirList = new ArrayList();
            m_MainForm = (Form1)Form.ActiveForm;
        }
        /// <summary>
        /// Writes a local temp file holding a backslash plus the subdirectory name and uploads it
        /// into that subdirectory; success of this upload is what counts as access to the
        /// directory.
        /// </summary>
        private bool UploadTempFile(string strSubdirName)
        {
            string filename = Path.GetTempPath() + "COTADIR.TMP";
            Console.WriteLine(filename);
            StreamWriter stream;
            try
            {
                stream = new StreamWriter(filename);
            }
            catch
            {
                return false;
            }
            // For subdir . the line is \. followed by a line break, so about 4 bytes reach the
            // server with a CRLF line ending.
            stream.WriteLine('\\'+strSubdirName);
            stream.Close();
            // Path.GetTempPath ends with a directory separator, which is why the receiver can
            // simply join it with the file name.
            int nBytesSaved = UploadTempFileToRemote(strSubdirName, "COTADIR.TMP", Path.GetTempPath());
            string strSavMsg = string.Format("{0} byte(s) saved to {1}\\COTADIR.TMP", nBytesSaved, strSubdirName);
            Console.WriteLine(strSavMsg);
            if (nBytesSaved <= 0)
            {
                return false;
            }
            return true;

        }
        /// <summary>
        /// <remarks>use IsWellFormedUriString() to check syntax of server string</remarks>
        /// </summary>
        /// <param name="strServer">string representing FTP server (may be an IP address)</param>
        public bool SetServerInfo(string strServer, string strUser, string strPw)
        {
            Uri uri;
            string strTmp = string.Copy(strServer);
            if (!Uri.IsWellFormedUriString(strTmp, UriKind.Absolute))
            {
                strTmp = "ftp://" + strTmp;
            }
            try
            {
                uri = new Uri(strTmp);
                if (uri.Scheme != Uri.UriSchemeFtp)
                { 
                    throw new UriFormatException("Scheme is not FTP");
                }
            }
            catch (UriFormatException e)
            {
                m_strErr = string.Format("FTP ADDRESS: ILLEGAL SYNTAX ({0})", e.Message);
                return false;
            }
            // Server, user, password and credential are replaced only after the address is
            // accepted; on failure the previous settings remain and only m_strErr changes.
            m_FtpServer = uri;
            m_FtpUser = string.Copy(strUser);
            m_FtpPw = string.Copy(strPw);
            m_FtpNetworkCredential = new NetworkCredential(m_FtpUser, m_FtpPw);
            m_strErr = "OK";
            return true;        
        }
        public bool InitialConnection()
        {
                        
            // The upload to the root runs before the listing, so a server that refuses the write
            // fails the connection even when it would allow reading.
            if (!UploadTempFile("."))
            {
                // On upload failure m_strErr already holds the upload error, which is moved into
                // m_strStat so both failure branches format their message from the same field.
                m_CurrFtpDir.m_strStat = m_strErr;
                m_strErr = string.Format("FTP CONNECT ERROR: {0}", m_CurrFtpDir.m_strStat);
                m_MainForm.ShowCotaTraceLine(m_strErr);
                m_MainForm.ShowCotaTraceLine("CONNECTION FAILED");
                return false;
            }
            if (!m_CurrFtpDir.LoadDirectory(m_FtpServer, ".", m_FtpNetworkCredential))
            {
                m_strErr = string.Format("FTP CONNECT ERROR: {0}", m_CurrFtpDir.m_strStat);
                m_MainForm.ShowCotaTraceLine(m_strErr);
                m_MainForm.ShowCotaTraceLine("CONNECTION FAILED");
                return false;
            }
            m_MainForm.ShowCotaTraceLine(m_CurrFtpDir.m_strStat);
            m_MainForm.ShowCotaTraceLine("Connected to config-update server");
            if (DoDirectoryScan)
            {
                // The scan walks m_CurrFtpDir.m_SubDirList, so it depends on the root listing
                // loaded just above.
                CheckSubdirsForConfigFile();
            }
            return true;
        }
        /// <summary>
        /// Rebuilds m_ValidRaptorSubDirList from scratch on every call and reports each
        /// subdirectory on the trace; the return value is always true.
        /// </summary>
        public bool CheckSubdirsForConfigFile()
        {
            m_ValidRaptorSubDirList.Clear();
            m_MainForm.ShowCotaTraceLine("Searching for remote camera directories ...");
            foreach (string strSubDirName in m_CurrFtpDir.m_SubDirList)
            {
                RemoteRaptorDirectory RemoteRaptorInfo;
                bool bScanOk;
                bScanOk = ScanSubdirectory(strSubDirName, out RemoteRaptorInfo);

                if (bScanOk)
                {
                    m_ValidRaptorSubDirList.Add(RemoteRaptorInfo);
                    string strMsg = string.Format("Remote Camera Config found ({0}) ", RemoteRaptorInfo.m_CamDescrip);
                    m_MainForm.ShowCotaTraceLine(strMsg);
                }
                else
                {
                   m_MainForm.ShowCotaTraceLine("Not a Remote Camera directory");
                }
            }
            return true;

        }
        public bool ScanSubdirectory(string SubDirName, out RemoteRaptorDirectory RemoteRaptorInfo)
        {
            string strInfo;
            bool bFoundRaptorCfg = false;
            // Set to null first so the out parameter is null whenever access fails; once access
            // succeeds it is a fresh object even if no config file is found, so callers must check
            // the return value.
            RemoteRaptorInfo = null;

            strInfo = string.Format("Scanning subdir /{0}/ ... ", SubDirName);
            m_MainForm.ShowCotaTrace(strInfo);

            if (!UploadTempFile(SubDirName))
            {
                // One retry after half a second before the directory is reported as having no
                // access.
                System.Threading.Thread.Sleep(500);
                if (!UploadTempFile(SubDirName))
                {
                    m_MainForm.ShowCotaTraceLine("No Access");
                    return false;
                }
            }

            FtpDirectory SubDir = new FtpDirectory();
            RemoteRaptorInfo = new RemoteRaptorDirectory();
            if (SubDir.LoadDirectory(m_FtpServer, SubDirName, m_FtpNetworkCredential))
            {
                foreach (string fileName in SubDir.m_FileList)
                {
                    // Case-insensitive compare, so raptor.cfg also matches; the literal name is
                    // kept because the download path must use the server's own spelling.
                    if (string.Compare(fileName, "RAPTOR.CFG", true) == 0)
                    {
                        RemoteRaptorInfo.m_SubdirName = SubDirName;
                        RemoteRaptorInfo.m_LiteralRaptorCfgName = fileName;
                        StreamReader strmCfgFile = OpenRemoteFileStream(SubDirName, fileName);
                        if (strmCfgFile == null)
                        {
                            // If the file cannot be opened the subdirectory name is already
                            // recorded but bFoundRaptorCfg stays false, so the directory is not
                            // counted.
                            continue;
                        }
                        ConfigFile cf = new ConfigFile();
                        RemoteRaptorInfo.m_CamDescrip = cf.ReadConfigValue(strmCfgFile, "CameraDescrip");
                        strmCfgFile.Close();
                        bFoundRaptorCfg = true;
                        
                    }//if
                }//foreach
            }//if
            return bFoundRaptorCfg;
        }
        public StreamReader OpenRemoteFileStream(string strPath, string strFile)
        {
            string strFullPath = m_FtpServer + strPath + '/' + strFile;
            FtpWebRequest req = (FtpWebRequest)WebRequest.Create(strFullPath);

            req.Method = WebRequestMethods.Ftp.DownloadFile;
            req.Credentials = m_FtpNetworkCredential;

            FtpWebResponse response;
            try
            {
                response = (FtpWebResponse)req.GetResponse();
            }
            catch (WebException)
            {
                return null;
            }
            if (response == null)
            {
                return null;
            }

            // The returned reader owns the response stream, and the caller closes it when done, as
            // ScanSubdirectory does.
            StreamReader sr = new StreamReader(response.GetResponseStream());

            return sr;
        }

        /// <summary>
        /// Returns the number of bytes sent, or 0 when the local file is missing or the request or
        /// response fails; m_strErr then holds the reason, or the server status text on success.
        /// </summary>
        public int UploadTempFileToRemote(string strPath, string strFile, string strTempPath)
        {
            Console.WriteLine("Reading temp file ...");
            string tmpFile = strTempPath + strFile;
            if (!File.Exists(tmpFile))
            {
                return 0;
            }
            StreamReader srTmp = new StreamReader(tmpFile);
            if (srTmp == null)
            {
                return 0;
            }
            // The whole file is read as text and re-encoded as UTF-8, so the byte count sent may
            // differ from the file's size on disk.
            byte[] btContent = System.Text.Encoding.UTF8.GetBytes(srTmp.ReadToEnd());
            srTmp.Close();


            Console.Write("Temp file read, writing to remote: ");

            string strFullPath = m_FtpServer + strPath + '/' + strFile;
            Console.WriteLine(strFullPath);

            FtpWebRequest req = (FtpWebRequest)WebRequest.Create(strFullPath);

            req.Method = WebRequestMethods.Ftp.UploadFile;
            req.Credentials = m_FtpNetworkCredential;
            // ContentLength is set to the exact byte count that is then written to the request
            // stream, so the two must stay equal.
            req.ContentLength = btContent.Length;

            Stream strmFile = null;
            try
            {
                strmFile = req.GetRequestStream();
            }
            catch (WebException we)
            {
                m_strErr = we.Message;
                Console.WriteLine("Upload failed: {0}", m_strErr);
                return 0;
            }

            
            // The request stream has to be closed before GetResponse so the upload completes and
            // the server's reply can be read.
            strmFile.Write(btContent, 0, btContent.Length);

            strmFile.Close();

            FtpWebResponse response;
            try
            {
                response = (FtpWebResponse)req.GetResponse();
            }
            catch
            {
                m_strErr = "Upload failed on GetResponse";
                Console.WriteLine(m_strErr);
                return 0;
            }
            m_strErr = response.StatusDescription;

            
                Console.WriteLine("Upload complete, status {0}", m_strErr);
                response.Close();

            
            return btContent.Length;

        }
        /// <summary>
        /// Downloads strFile from strPath into strTempPath as text and returns false with the
        /// message in m_strErr when the request or the local file creation fails.
        /// </summary>
        public bool DownloadTempFileFromRemote(string strPath, string strFile, string strTempPath)
        {
            string strFullPath = m_FtpServer + strPath + '/' + strFile;

            FtpWebRequest req = (FtpWebRequest)WebRequest.Create(strFullPath);

            req.Method = WebRequestMethods.Ftp.DownloadFile;
            req.Credentials = m_FtpNetworkCredential;

            FtpWebResponse response;
            try
            {
                response = (FtpWebResponse)req.GetResponse();
            }
            catch (WebException we)
            {
                m_strErr = we.Message;
                return false;
            }

            StreamReader strmFile = new StreamReader(response.GetResponseStream());

            // strTempPath is used as a prefix as it stands, so it needs a trailing separator, as
            // Path.GetTempPath gives.
            string tmpFile = strTempPath + strFile;

            StreamWriter strmTmpFile;

            try
            {
                strmTmpFile = new StreamWriter(tmpFile);
            }
            catch (Exception e)
            {
                m_strErr = e.Message;
                // The response is closed here because this early return skips the later close.
                response.Close();
                return false;
            }

            Console.WriteLine("Downloading ...");

            string strTmp = strmFile.ReadToEnd();

            strmTmpFile.Write(strTmp);

            strmTmpFile.Close();

            Console.Write("Temp file {0} saved", tmpFile);


            response = (FtpWebResponse)req.GetResponse();
            // m_strErr holds the server's status description even on success, so it serves as a
            // last-status field rather than only as an error.
            m_strErr = response.StatusDescription;


            Console.WriteLine("Download complete, status {0}", m_strErr);
            response.Close();

            return true;

        }
    };

}
