/*
 * Exports the current model as STL into a temporary folder and uploads that folder to Dropbox as a
 * background work unit, showing problems in message boxes on the main form's thread.
 * InitQuaviRioDropBox must run first: it stores the upload name and records whether a ping
 * succeeded, and DoWork only sets ErrorString unless both are present. DoWork builds the folder
 * name from the upload name and the clinic setting, exports, gets a token from the main form,
 * uploads, and deletes the folder on each exit from its try block. ErrorString stays empty on
 * success and holds the reason otherwise.
 */
using System;
using Dropbox.Api;
using Dropbox.Api.Files;
using QuaviRio.Utility.Data;
using Dropbox.Api;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace QuaviRio.Utility
{
    public class DropboxUtil:devDept.Eyeshot.WorkUnit
    {
        public String UploadName;
        /// <summary>
        /// Defaults to false, so DoWork refuses to run until InitQuaviRioDropBox has recorded a
        /// successful ping.
        /// </summary>
        bool InternetAvailable;
        /// <summary>
        /// Reset to empty at the start of each DoWork; a non-empty value afterwards is the failure
        /// reason for the caller to read.
        /// </summary>
        public string ErrorString;
        MainForm MainForm;
        MyViewportLayout VP;

        /// <summary>
        /// Builds a client from a fixed shared token; only the folder listing below uses it, while
        /// uploads take a token from the main form.
        /// </summary>
        [Obsolete]
        [MethodImpl(MethodImplOptions.NoInlining)]
        static DropboxClient CadmeddbxClient()
        {
            return  new DropboxClient(SharedKeyStrings.QuavirioDropBoxAccessToken);
        }
        // MainForm's field initializer; OnLoad replaces it with one bound to the form.
        public DropboxUtil()
        {
            UploadName = "";
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DropboxUtil(MainForm mf)
        {
            UploadName = "";
            MainForm = mf;
            VP = mf.Viewport;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitQuaviRioDropBox(string uploadName)
        {
            // Stored before the check, so DoWork has a name even when the connection test fails.
            UploadName = uploadName;
            try
            {
                System.Net.NetworkInformation.IPStatus status;
                // The ping result is cached here; DoWork reads only this flag and never tests
                // again.
                InternetAvailable = TestInternetConnection(out status);
                if (!InternetAvailable)
                {
                    ShowErrMessage(String.Format("Could not establish connection to dropbox. Please check your ethernet/wifi connection. Error: {0}", status));
                }
            }
            catch (Exception ex)
            {
                ShowErrMessage($"Could not establish connection to dropbox. Please check your ethernet/wifi connection. Error: {ex}");
                // Any exception during the check counts as offline.
                InternetAvailable = false;
                global::ErrorLogger.WriteError(ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TestInternetConnection(out IPStatus status)
        {

            status = IPStatus.Unknown;
            // Milliseconds passed to Ping.Send; a reply slower than this yields a TimedOut status,
            // which counts as unavailable.
            int Timeout = 5000; //5 seconds default
            try
            {
                using (Ping ping = new Ping())
                {
                    // The host comes from the ConnectivityCheckHost app setting, with a built-in
                    // default when the setting is absent.
                    PingReply pingReply = ping.Send(System.Configuration.ConfigurationManager.AppSettings["ConnectivityCheckHost"] ?? "google.com", Timeout);
                    status = pingReply.Status;
                }
                return (status == IPStatus.Success);
            }
            catch
            {
                // Exceptions such as an unresolvable host leave status as Unknown and report no
                // connection.
                return false;
            }
        }

        [Obsolete]
        [MethodImpl(MethodImplOptions.NoInlining)]
        async void getListOfFolder()
        {
            try
            {
                var dbx = CadmeddbxClient();

                // Lists the root folder, given as an empty path, without recursion.
                var list = await dbx.Files.ListFolderAsync(string.Empty, false, false, false, false, true);

                // show folders then files
                foreach (var item in list.Entries.Where(i => i.IsFolder))
                {
                    Console.WriteLine("{0}", item.Name);
                }

                foreach (var item in list.Entries.Where(i => i.IsFile))
                {
                    Console.WriteLine("{0} - {1} bytes", item.AsFile.Size, item.Name);
                }
            }
            catch (Exception ex) { global::ErrorLogger.WriteError(ex.Message); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ShowMessageBox(string showErr, MessageBoxButtons button = MessageBoxButtons.OK, MessageBoxIcon icon= MessageBoxIcon.None)
        {
            try
            {
                
                // DoWork runs on a BackgroundWorker thread, so the box is marshalled onto the
                // form's UI thread, and Invoke blocks until the user closes it. If MainForm is
                // null or the form is disposed, this throws and the message is only logged.
                MainForm.Invoke((Action)(() => MessageBox.Show(showErr, SharedResources.Caption_Uploading, button, icon)));
            }
            catch (Exception ex)
            {
                global::ErrorLogger.WriteError(ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ShowErrMessage(string showErr)
        {
            ShowMessageBox(showErr, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DoWork(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs doWorkEventArgs)
        {
            ErrorString = "";
            if (InternetAvailable)
            {
                if (!string.IsNullOrEmpty(UploadName)) {
                    // Worked example: UploadName "Case-07_3" with ClinicID "42" gives
                    // "Case_DrNo42_1".
                    var UploadFileName = CreateFilename(UploadName);
                    var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "muhe_tmp", "export");
                  
                    string folder = System.IO.Path.Combine(path, (UploadFileName));
                    // UploadName must contain '_'. Otherwise LastIndexOf returns -1, Substring
                    // throws before the try block, and the exception leaves DoWork. For
                    // "Case-07_3" the prefix is "Case-07", followed by CmaosParameters.Filename.
                    string dir = System.IO.Path.Combine(folder, UploadName.Substring(0, UploadName.LastIndexOf("_")) + CmaosParameters.Filename);

                    // Removes any leftover folder of the same name so the export starts empty. The
                    // local function can be called here because a C# local function is in scope
                    // for its whole enclosing block.
                    HandleCleanUp();
                    System.IO.Directory.CreateDirectory(path);
                    // Sweeps sibling folders from earlier runs that were created more than 12
                    // hours ago; a folder that cannot be deleted is logged and skipped.
                    foreach (var fl in System.IO.Directory.GetDirectories(path))
                    {
                        DateTime CreationTime = System.IO.Directory.GetCreationTimeUtc(fl);
                        DateTime Now = DateTime.UtcNow;
                        if (Now - CreationTime > TimeSpan.FromHours(12))//folders older than 12 hours
                        {
                            try
                            {
                                System.IO.Directory.Delete(fl, true);
                            }
                            catch (Exception ex)
                            {
                                global::ErrorLogger.WriteError(ex.Message);
                            }
                        }
                    }
                    
                    try
                    {
                        // A null result counts as success; any other text aborts before the token
                        // is requested.
                        var exportError = QuaviRio.MainForm.ExportFiles(this.MainForm, dir, FileTypes.STL, null, false) ?? "";
                        if (exportError != "") {
                            HandleCleanUp();
                            ErrorString = exportError;
                            ShowErrMessage(StringTables.StringLookup.FWl1mr5TH8(33358) + exportError);
                            return;
                        }
                        
                        var tottoToken = "";
                        // The upload token comes from the main form, not from the shared client
                        // above.
                        if(!MainForm.GetDropBoxToken(out tottoToken)) {
                            HandleCleanUp();
                            ErrorString = "Dropbox integration failed. Please contact support";
                            ShowErrMessage(ErrorString);
                            return;
                        }
                        // Blocks this worker thread until the asynchronous folder upload
                        // completes; as with the export, null or empty text means success.
                        var uploadError = ExportUtil.UploadFolderToDropbox(tottoToken,folder, path).GetAwaiter().GetResult() ?? "";
                        if (uploadError != "") {
                            HandleCleanUp();
                            ErrorString = uploadError;
                            ShowErrMessage(StringTables.StringLookup.FWl1mr5TH8(33526) + uploadError);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from export, token lookup or upload are reported with the
                        // full exception text and are not rethrown.
                        ErrorString = String.Format(StringTables.StringLookup.FWl1mr5TH8(33632), ex);
                        ShowErrMessage(ErrorString);
                    }
                    finally
                    {
                        // Runs on every exit from the try, including the early returns above, so
                        // the exported files are deleted after each attempt.
                        HandleCleanUp();
                    }

                    void HandleCleanUp()
                    {
                        if (System.IO.Directory.Exists(folder))
                            System.IO.Directory.Delete(folder, true);
                    }

                } else {
                    ErrorString = "No upload name is provided. Please contact support";
                }
            }else
                ErrorString = "Internet is not available";

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static string CreateFilename(string FileName)
        {
            // Keeps the text before the first '_' or '-'; a name with neither is used whole.
            string Name = FileName.Split(new char[2] { '_','-' })[0];
            string num = Properties.Settings.Default.ClinicID;
            Utils.Assert(!Extensions.IsNullOrEmpty(num));
            // The trailing _1 is fixed, so repeated uploads with the same name and clinic produce
            // the same folder name.
            return $"{Name}_DrNo{num}_1";
        }
    }
}
