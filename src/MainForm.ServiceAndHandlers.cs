/*
 * Connects the main form to a remote web service, keeps a registry-backed backlog of upload
 * notices that did not reach it, and handles the form's commands for loading foot, insole and
 * surface files, grids, camera fitting and RTF notes. ServiceRequest runs on the UI thread, builds
 * a GET query and returns the text of the reply's first string element.
 * Service_IncrementVendorUploads uses it and, on any failure, queues the file name, which
 * ProcessUploadsBacklog later retries newest-first until one retry fails. The load handlers share
 * the foot, insole and rtfLoader fields with UpdateViewport, updateGrid and InitRtfLoader, and
 * each load is repeated while the user answers Retry to the warnings that follow it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using QuaviRio.Special;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Point = System.Drawing.Point;
using System.IO;
using System.Threading.Tasks;
using System.Net;
using outlineFootNamespace;
using QuaviRio.Utility;
using QuaviRio.Forms;
using QuaviRio.Classes;
using WorkPieceModifier = QuaviRio.Modification.Modifier;
using QuaviRio.Properties;
using System.Text;
using System.Xml;
using Microsoft.Win32;

namespace QuaviRio
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Builds the URL as base, method name, '?' and name=value pairs joined by '&amp;', sends
        /// it as GET, and returns the converted text content of the first string element in the XML
        /// reply. A call from a worker thread re-enters through Invoke, so the request always runs
        /// on the UI thread and the caller blocks until the result is back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ServiceRequest(string methodName, params (string, string)[] argVals)
        {
            if (InvokeRequired)
            {
                return (string)Invoke(new Func<string>(() => ServiceRequest(methodName, argVals)));
            }

            var timer = new Stopwatch();
            timer.Start();

            var sb = new StringBuilder();
            // The base comes from the VendorServiceBaseUrl app setting, with a built-in fallback,
            // and must end in '/', because the method name is appended directly after it.
            sb.Append(System.Configuration.ConfigurationManager.AppSettings["VendorServiceBaseUrl"] ?? "http://www.service.example/Service1.asmx/");
            sb.Append(methodName).Append("?");

            // For example, ("serial", "X1") and ("name", "a b.dat") produce
            // IncrementFootUploads?serial=X1&name=a%20b.dat after the base.
            for (var i = 0; i < argVals.Length; i++)
            {
                var (argName, arg) = argVals[i];
                if (i > 0)
                {
                    sb.Append("&");
                }
                sb.Append(argName);
                sb.Append("=");
                // Non-ASCII characters are first rewritten by WithNonAsciisToUnicodeEscapes, then
                // the whole value is percent-encoded, so a value holding '&', '=' or a space
                // cannot split the query.
                sb.Append(Uri.EscapeDataString(arg.WithNonAsciisToUnicodeEscapes()));
            }

            var req = WebRequest.Create(sb.ToString());
            req.Method = "GET";

            string xmlEncoded;
            // For an HTTP error status, GetResponse throws a WebException instead of returning, so
            // callers see a failed request as an exception.
            using (var resp = (HttpWebResponse)req.GetResponse())
            using (var reader = XmlReader.Create(resp.GetResponseStream()))
            {
                // The reply is read as XML, and only the content of the first element named
                // "string" is kept; everything else in the body is ignored.
                reader.ReadToFollowing("string");
                xmlEncoded = reader.ReadElementContentAsString();
            }

            // The text goes through WithUnicodeEscapesFromNonAscii before it is returned, which
            // pairs with the conversion applied to outgoing argument values.
            var returns = xmlEncoded.WithUnicodeEscapesFromNonAscii();

            timer.Stop();
            return (returns);
        }

        /// <summary>
        /// Reports one uploaded file name, together with License.LicenseCode as the serial. Only an
        /// exact "Success" reply counts as success. Any other reply gives "Fail_serverfail", and an
        /// exception gives "Fail_pushedtobacklog"; in both cases the name is queued in the registry
        /// backlog first. Each result string is passed through Echo before it is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Service_IncrementVendorUploads(string fileName)
        {
            try
            {
                if (ServiceRequest("IncrementFootUploads", ("serial", License.LicenseCode), ("name", fileName)) == "Success")
                {
                    return Echo("Success");
                }

                PushToUploadsBacklog(fileName);
                return Echo("Fail_serverfail");
            }
            catch (Exception)
            {
                PushToUploadsBacklog(fileName);
                return Echo("Fail_pushedtobacklog");
            }
        }
        /// <summary>
        /// Returns the service's raw reply for the token request, with the license code as serial;
        /// exceptions from ServiceRequest are not caught here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Service_GetVendorDropBoxToken()
        {
            return (ServiceRequest("GetFootDropBoxToken", ("serial", License.LicenseCode)));
        }

        // precondition: None
        // postcondition: backlog is empty, or an upload failed again

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessUploadsBacklog()
        {
            string name;

            // Names are popped from the end of the list, so the most recently queued upload is
            // retried first. A failed retry makes Service_IncrementVendorUploads push the name
            // back onto the end, so without the break the loop would pop that same name again
            // forever.
            while ((name = PopOneFromUploadsBacklog()) != null)
            {
                if (Service_IncrementVendorUploads(name) != "Success") break;
            }
        }

        /// <summary>
        /// Appends a name to a '|'-separated list kept as UTF-8 bytes in the UploadsBacklog value
        /// under HKEY_CURRENT_USER. CreateSubKey opens the key, or creates it when it is absent.
        /// For example, an empty list plus "a.dat" gives "a.dat", and adding "b.dat" then gives
        /// "a.dat|b.dat". A name that contains '|' comes back from PopOneFromUploadsBacklog as
        /// separate pieces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PushToUploadsBacklog(string name)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\FotAppen Design"))
            {
                var data = ReadUploadsBacklog(key);
                // The separator is added only between entries, so the stored string never starts
                // with '|' and an empty value means an empty backlog.
                if (data != "")
                {
                    data += "|";
                }

                data += name;

                WriteUploadsBacklog(key, data);
            }
        }
        /// <summary>
        /// Removes and returns the last entry, or returns null when the list is empty. For example,
        /// "a.dat|b.dat" has its '|' at index 5, so it returns "b.dat" and stores "a.dat". The next
        /// call finds no '|', returns "a.dat" and stores "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string PopOneFromUploadsBacklog()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\FotAppen Design"))
            {
                var data = ReadUploadsBacklog(key);

                if (data != "")
                {
                    var splitIndex = data.LastIndexOf('|');
                    string name;
                    if (splitIndex != -1)
                    {
                        name = data.Substring(splitIndex + 1);
                        data = data.Remove(splitIndex);
                    }
                    else
                    {
                        name = data;
                        data = "";
                    }

                    // The shortened list is written back before the name is returned, so the name
                    // is already gone from the registry while the caller retries it; a failed
                    // retry queues it again.
                    WriteUploadsBacklog(key, data);

                    return name;
                }
                else return null;
            }
        }

        /// <summary>
        /// An absent value falls back to an empty byte array and therefore an empty string. The
        /// cast expects the binary form that WriteUploadsBacklog stores.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string ReadUploadsBacklog(RegistryKey key)
        {
            return Encoding.UTF8.GetString((byte[])key.GetValue("UploadsBacklog", new byte[0]));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteUploadsBacklog(RegistryKey key, string data)
        {
            // Each write replaces the whole stored list with the new UTF-8 bytes.
            key.SetValue("UploadsBacklog", Encoding.UTF8.GetBytes(data), RegistryValueKind.Binary);
        }

        /// <summary>
        /// Opens a DAT file into a fresh foot WorkPiece, then refreshes the viewport, the enabled
        /// controls and the selection state. If WorkpieceHasWarnings returns text, Retry reloads
        /// the same file and repeats every refresh step, while Cancel keeps what was loaded. An
        /// exception skips UpdateModifiersView and is shown in a message box.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        async void OnOpenFootClick(object a, System.EventArgs b)
        {
            try
            {
                using (rfDialog rf = new rfDialog(rfDialog.fileType.FOOT_3D))
                {
                    rf.formSetupForOpen("DAT");
                    DialogResult result = rf.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        // The piece is created once, before the retry loop, so each Retry reloads
                        // into the same object instead of making a new one.
                        foot = new WorkPiece(Viewport);
                        for (;;)
                        {
                            await foot.LoadFromDATFile(rf.FileName);
                            UpdateViewport(viewType.Left, true, false);
                            EnableClipDepthTrackBars();
                            SetFootEnabled();
                            SetInsoleEnabled();
                            ClearEventActions();
                            ClearLargeHighlights();
                            // The loaded foot's scan code becomes DropBox's current texture scan
                            // code.
                            DropBox.CurrentTextureScanCode = foot.FootScanCode;

                            var warnings = Common.WorkpieceHasWarnings(Viewport, foot);
                            if (warnings != "")
                            {
                                if (MessageBox.Show(warnings, "הצגת שגיאה", MessageBoxButtons.RetryCancel) == DialogResult.Cancel)
                                {
                                    break;
                                }
                            }
                            else break;
                        }
                    }
                }

                ModifiersWin.UpdateModifiersView();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return;
            }
        }
        /// <summary>
        /// Loads a DAT file into the insole. The insole object is reused and is created only when
        /// none exists yet. The Retry/Cancel loop, the refreshes and the error handling match
        /// OnOpenFootClick.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        async void OnOpenInsoleClick(object a, System.EventArgs b)
        {
            try
            {
                insole = insole ?? new WorkPiece();
                using (rfDialog rf = new rfDialog(rfDialog.fileType.INSOLE_3D))
                {
                    rf.formSetupForOpen("DAT");
                    DialogResult result = rf.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        for (;;)
                        {
                            // backup insole's cover fit
                            if (insole.Mesh != null)
                            {
                                // When a mesh is already loaded, the fit modifier and stack
                                // entries 1 and 2 are captured before the reload and handed back
                                // through SetNewModifierStack afterwards, so the cover fit carries
                                // over to the new file. This path needs a stack of at least three
                                // entries.
                                WorkPieceModifier b1 = insole.FitMod;
                                WorkPieceModifier b2 = insole.ModifierStack[1];
                                WorkPieceModifier b3 = insole.ModifierStack[2];

                                await insole.LoadFromDATFile(rf.FileName);

                                // restore insole's cover fit
                                insole.SetNewModifierStack(b1, b2, b3);

                                insole.SetModifiers();
                            }
                            else
                            {
                                // A first load has no earlier fit to keep, so the file is loaded
                                // as is.
                                await insole.LoadFromDATFile(rf.FileName);
                            }
                            UpdateViewport(viewType.Left, true, false);
                            SetInsoleEnabled();
                            SetFootEnabled();
                            ClearEventActions();
                            ClearLargeHighlights();
                            EnableClipDepthTrackBars();
                            DropBox.CurrentTextureScanCode = insole.FootScanCode;

                            var warnings = Common.WorkpieceHasWarnings(Viewport, insole);
                            if (warnings != "")
                            {
                                if (MessageBox.Show(warnings, "שגיאה בהצגה", MessageBoxButtons.RetryCancel) == DialogResult.Cancel)
                                {
                                    break;
                                }
                            }
                            else break;
                        }
                    }
                }

                ModifiersWin.UpdateModifiersView();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return;
            }
        }

        /// <summary>
        /// Loads a surface file into the foot or the insole, chosen by the foot radio button. It
        /// then tries to pick up a matching outline for RTF display and clears the RTF state when
        /// nearby DAT files carry another scan code. It reads foot.FootScanCode at once, so a foot
        /// object must already exist.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        async void OnImport3DClick(object a, System.EventArgs b)
        {
            try
            {
                using (rfDialog rf = new rfDialog(rfDialog.fileType.IMPORT_3D))
                {
                    // The dialog gets the "DAT" setup only when the foot has a non-blank scan
                    // code; otherwise it gets an empty one.
                    bool hasFootScanCode = foot.FootScanCode.Trim() != "";

                    rf.formSetupForOpen(hasFootScanCode ? "DAT" : "");

                    DialogResult result = rf.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        WorkPiece currentPiece = toolStripRadioButton_Foot.Checked ? foot : insole;
                        for (;;)
                        {
                            await currentPiece.LoadSurfaceFile(rf.FileName, false);

                            // if loaded file is from Bodyfit, use its 2d image as insole's Rtf image
                            if (rf.FileName.EndsWith(".vtk"))
                            {
                                // The outline name drops everything from the last '_' and adds
                                // "_outline.dat". For example, C:\s\scan_3.vtk becomes
                                // C:\s\scan.vtk and then C:\s\scan_outline.dat.
                                string orig_fn = rf.FileName.Substring(0, rf.FileName.LastIndexOf("_")) + ".vtk";
                                string outline_fn = orig_fn.Substring(0, orig_fn.Length - 4) + "_outline.dat";

                                string dfn = outline_fn;
                                if (File.Exists(dfn))
                                {
                                    SecondFootOutline sfo = new SecondFootOutline();
                                    sfo.LoadFromFile(dfn);
                                    // When that outline exists, it is loaded into rtfLoader from
                                    // the contour's MMContour while the loader stays hidden.
                                    rtfLoader.Visible = false;
                                    rtfLoader.rtfFilePath = dfn;
                                    rtfLoader.LoadRtfFile(sfo.MMContour);
                                }
                            }

                            UpdateViewport(viewType.Left, true, false);
                            SetFootEnabled();
                            SetInsoleEnabled();
                            ClearEventActions();
                            ClearLargeHighlights();
                            EnableClipDepthTrackBars();
                            // The imported piece always takes the foot's scan code, even when it
                            // was loaded into the insole.
                            currentPiece.FootScanCode = foot.FootScanCode;

                            // if loaded file is of a different scan code than the current .rtf/.dat files, clear out 
                            // their loaded status
                            if (hasFootScanCode)
                            {
                                if (rf.FileName.EndsWith(".dat"))
                                {
                                    // The scan code is compared with the file name without its
                                    // folder or extension; for example, C:\s\1234.dat gives
                                    // "1234". On a mismatch the RTF is marked unloaded and hidden,
                                    // and its checkbox is unchecked and disabled.
                                    if (foot.FootScanCode.Trim() != rf.FileName.Split('\\').Last().Trim().Split('.').First().Trim())
                                    {
                                        rtfLoader.IsRtfFileLoaded = false;
                                        rtfLoader.hiddenRtfChk = false;
                                        rtfLoader.Hide();
                                        checkBox_ShowRtf.Checked = false;
                                        checkBox_ShowRtf.Refresh();
                                        checkBox_ShowRtf.Enabled = false;
                                    }
                                }
                                else
                                {
                                    // search mesh file's folder for .dat files of a different scan code than the 
                                    // currently loaded .dat file - if exists, disable RTF and clear its loaded status
                                    string folder = Extensions.Before(rf.FileName, rf.FileName.Split('\\').Last()).Trim();
                                    // The folder is the path up to the selected file's name.
                                    if (Directory.Exists(folder))
                                    {
                                        string[] datFiles = Directory.GetFiles(folder, "*.dat");
                                        // The foot scan code must parse as an integer; otherwise a
                                        // FormatException ends the handler through the outer
                                        // catch, before the warnings check runs.
                                        int num = Convert.ToInt32(foot.FootScanCode.Trim());
                                        for (int k = 0; k < datFiles.Length; k++)
                                        {
                                            int num2 = 0;
                                            try
                                            {
                                                // A DAT name that does not parse as an integer
                                                // leaves num2 at 0, so that file is skipped.
                                                num2 = Convert.ToInt32(datFiles[k].Split('\\').Last().Trim().Split('.').First().Trim());
                                            }
                                            catch { }

                                            // if there is a ".dat" file in the current folder whose code number is different from the 
                                            // foot scan code, then something's fishy and the RTF should be cleared
                                            if (num2 > 0)
                                            {
                                                // A single differing file is enough to clear the
                                                // RTF, even when a file with the matching code is
                                                // also present. For example, with scan code 1234, a
                                                // folder that holds 1234.dat and 1250.dat clears it.
                                                if (num != num2)
                                                {
                                                    rtfLoader.IsRtfFileLoaded = false;
                                                    rtfLoader.hiddenRtfChk = false;
                                                    rtfLoader.Hide();
                                                    checkBox_ShowRtf.Checked = false;
                                                    checkBox_ShowRtf.Refresh();
                                                    checkBox_ShowRtf.Enabled = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // The same Retry/Cancel loop as the open handlers; Retry reloads the
                            // same file into the same piece.
                            var warnings = Common.WorkpieceHasWarnings(Viewport, currentPiece);
                            if (warnings != "")
                            {
                                if (MessageBox.Show(warnings, "Error notification", MessageBoxButtons.RetryCancel) == DialogResult.Cancel)
                                {
                                    break;
                                }
                            }
                            else break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return;
            }
        }

        /// <summary>
        /// Shows a prompt when the foot or the insole has no mesh. A null foot or insole throws
        /// here and is reported by the catch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        async void OnCheckChangedEvent(object a, System.EventArgs b)
        {
            try
            {
                if ((foot.Mesh == null) || (insole.Mesh == null))
                {
                    MessageBox.Show("Please load both a foot and an insole file.");
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return;
            }
        }
        // SAVE Residual to obj
        [MethodImpl(MethodImplOptions.NoInlining)]
        async void OnSaveResidualClick(object a, System.EventArgs b)
        {
            // Nothing is written unless the SAVE_RESIDUAL_FILE switch is on.
            if (GenVarSingleton.Instance.SAVE_RESIDUAL_FILE == false) return;

            try
            {
                // The name comes from GetUniqueFileName, built from the OpenFolder setting and
                // "FootDistances.txt". The insole writes it using the foot's ResidualErrors, so
                // both pieces must exist.
                string fileResidual = GetUniqueFileName(Settings.Default.OpenFolder, "FootDistances.txt");
                insole.SaveToObjFile(fileResidual, foot.ResidualErrors);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return;
            }
        }

        /// <summary>
        /// Unlike the other handlers this one has no catch, so an exception from SaveToFile is not
        /// turned into a message box.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        async void OnSaveInsoleClick(object a, System.EventArgs b)
        {
            insole.SaveToFile();
        }

        /// <summary>
        /// This handler and OnOpenRtfAndShowClick differ only in that the other one passes true to
        /// openRTF.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        async void OnOpenRtfClick(object a, System.EventArgs b)
        {
            try
            {
                openRTF();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        async void OnOpenRtfAndShowClick(object a, System.EventArgs b)
        {
            try
            {
                openRTF(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return;
            }
        }

        /// <summary>
        /// Asks with a Yes/No/Cancel box whether to save. Only Yes awaits Save; every other answer
        /// returns without saving.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        async void OnSaveChangesClick(object a, System.EventArgs b)
        {
            try
            {
                // The point is the screen position of the east file tool strip's top edge, taken
                // at x 10 in form coordinates and moved 30 pixels right.
                System.Drawing.Point location = new System.Drawing.Point(PointToScreen(new Point(10, toolStrip_eastFileTools.Location.Y)).X + 30, PointToScreen(new Point(10, toolStrip_eastFileTools.Location.Y)).Y);

                using (SaveChangesDialog sc = SaveChangesDialog.CreateDialog())
                {
                    sc.Visible = false;
                    sc.StartPosition = FormStartPosition.Manual;
                    var p = (Point)(location);
                    // Shifting by half the dialog's size makes the point the dialog's center
                    // instead of its top-left corner.
                    p.Offset(-sc.Width / 2, -sc.Height / 2);
                    sc.Location = p;
                    var result = MessageBox.Show("Do you wish to save changes to the foot file?", "Save changes on exit", MessageBoxButtons.YesNoCancel);
                    if (result == DialogResult.Yes)
                    {
                        await Save();
                    }
                    else if (result == DialogResult.No)
                    {
                        return;
                    }
                    else if (result == DialogResult.Cancel)
                    {
                        return;
                    }
                    else
                    {
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return;
            }


        }
        /// <summary>
        /// Replaces grid i with a new Grid on every call. When there is an active piece and the
        /// checkbox is checked, the grid lies in the plane and spans the active mesh's bounding box
        /// projected onto it. In every other case the grid is hidden and the checkbox is left
        /// unchecked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ViewGrid(CheckBox grid, Plane plane, int i)
        {
            Viewport.Grids[i] = new Grid();

            if (ActivePiece != null)
            {
                var boundingBox = ActivePiece.Mesh.Vertices.GetBoundingBox();

                // grid bottom (index 0), set at lowest foot point
                if (i == 0)
                {
                    // For the floor grid, the caller's plane is moved to the mesh's lowest Z, so
                    // the grid sits under the piece. updateGrid builds a new plane on each call,
                    // so the shift does not build up across calls.
                    plane.Origin.Z = boundingBox.Item1.Z;
                }

                // Item1 and Item2 are the box's minimum and maximum corners, and their projections
                // become the grid's 2D extent.
                Point2D min = plane.Project(boundingBox.Item1);
                Point2D max = plane.Project(boundingBox.Item2);

                if (grid.Checked)
                {
                    Viewport.Grids[i].AutoSize = false;

                    Viewport.Grids[i].Plane = plane;

                    Viewport.Grids[i].Min = min;
                    Viewport.Grids[i].Max = max;

                    Viewport.Grids[i].Visible = true;

                    grid.Checked = true;
                }
                else
                {
                    Viewport.Grids[i].Visible = false;
                    grid.Checked = false;
                }
            }
            else
            {
                // With no active piece, the checkbox is forced off so that it matches the hidden
                // grid.
                Viewport.Grids[i].Visible = false;
                grid.Checked = false;
            }

            Viewport.Refresh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnGridCheckedChanged(object a, System.EventArgs b)
        {
            // Both grids are rebuilt, whichever checkbox changed.
            updateGrid();
        }
        // grid_number:
        // 0: GridZCheckBox viewable
        // 1: GridYCheckBox viewable
        // 2: both are viewable
        // else: none viewable
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeGridVisible(int Grid_number = 3)
        {
            switch (Grid_number)
            {
                case 0:
                    GridZCheckBox.Checked = true;
                    break;
                case 1:
                    GridYCheckBox.Checked = true;
                    break;
                case 2:
                    GridZCheckBox.Checked = true;
                    GridYCheckBox.Checked = true;
                    break;
                default:
                    GridZCheckBox.Checked = false;
                    GridYCheckBox.Checked = false;
                    break;

            }

            // The explicit call rebuilds the grids even when no checkbox value actually changed.
            updateGrid();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateGrid()
        {
            // Index 0 is the grid in the plane whose normal is Z, tied to GridZCheckBox; index 1
            // uses the Y normal and GridYCheckBox. ViewGrid relies on index 0 being the floor
            // grid.
            ViewGrid(GridZCheckBox, new Plane(Point3D.Origin, Vector3D.AxisZ), 0);
            ViewGrid(GridYCheckBox, new Plane(Point3D.Origin, Vector3D.AxisY), 1);

            Viewport.Refresh();
        }

        /// <summary>
        /// Replaces the viewport's info text with the prompt for the reference point being picked.
        /// Done, None and any value not listed leave the info text empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetReferencePointInfo(RefPoint refPoint)
        {
            string tip = "";
            switch (refPoint)
            {
                case RefPoint.Mtp1:
                    tip = "Select the 1st MTP's intersection point with the bone";
                    break;
                case RefPoint.Mtp5:
                    tip = "Select the 5th MTP's intersection point with the bone";
                    break;
                case RefPoint.Heel:
                    tip = "Select the foot's lowest point at the heel";
                    break;
                case RefPoint.Arch:
                    tip = "Select the foot's highest point at the arch";
                    break;
                case RefPoint.BackHeel:
                    tip = "Select the furthest back point of the heel";
                    break;
                case RefPoint.Calf:
                    tip = "Select the furthest widest point of the front leg, below the ankle";
                    break;
                case RefPoint.BackAnkle:
                    tip = "Select the top of the back ankle";
                    break;
                case RefPoint.LatMalleolus:
                    tip = "Select the top of the lateral malleolus";
                    break;
                case RefPoint.MedMalleolus:
                    tip = "Select the top of the medial malleolus";
                    break;
                case RefPoint.FrontAnkle:
                    tip = "Select the furthest back point of the forefoot, below ankle";
                    break;
                case RefPoint.FoamBoxCorner1:
                case RefPoint.FoamBoxCorner2:
                case RefPoint.FoamBoxCorner3:
                    {
                        // The number is the member's offset from FoamBoxCorner1 plus one, so
                        // FoamBoxCorner1 reads as "corner no. 1".
                        int index = refPoint - RefPoint.FoamBoxCorner1 + 1;
                        tip = "Select the foam box's " + string.Format("corner no. {0}", index);
                        break;
                    }
                case RefPoint.Done:
                    break;
                case RefPoint.None:
                    break;
            }

            Viewport.info_text.Clear();
            if (tip != "")
            {
                Viewport.info_text.Add(tip);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ClearInfoText()
        {
            Viewport.info_text.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        async void OnShowFootClick(object a, System.EventArgs b)
        {
            // Both handlers redraw the piece with the current texture checkboxes, then recompute
            // the bounding cube through Common, the grids and the work piece state, in that order.
            foot.ShowInEyeshotAuto(InsoleTextureCheckBox.Checked, FootTextureCheckBox.Checked);
            Common.CalculateBoundingBoxCube(Viewport);

            updateGrid();
            UpdateWorkPiece();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        async void OnShowInsoleClick(object a, System.EventArgs b)
        {
            insole.ShowInEyeshotAuto(InsoleTextureCheckBox.Checked, FootTextureCheckBox.Checked);
            Common.CalculateBoundingBoxCube(Viewport);

            updateGrid();
            UpdateWorkPiece();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        async void OnActivatedEvent(object a, System.EventArgs b)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        async void OnDropEvent(object a, System.EventArgs b)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnTweakFitToggle(object a, System.EventArgs b)
        {
            ToggleSpecial<TweakFitForm>(a, b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnModifiersToggle(object a, System.EventArgs b)
        {
            // The ?. makes this a no-op both when no piece is active and when the active piece has
            // no modifier stack.
            if (ActivePiece?.ModifierStack == null) return;

            ModifiersWin.Visible = !ModifiersWin.Visible;
        }

        /// <summary>
        /// Refreshes the scene in a fixed order: it optionally clears the foot's selected
        /// triangles, applies materials and mappings, regenerates the entities, recomputes the
        /// cubic bounding box and rebuilds any visible grids or guide lines, and only then sets the
        /// camera. With no view, fit alone triggers ZoomFit. A null animate falls back to the
        /// viewport's AnimateCamera setting.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateViewport(viewType? view = null, bool fit = false, bool? animate = null, bool disableSelectedFaces = false)
        {
            // The faces picked on the foot mesh stop being shown as selected.
            if (disableSelectedFaces && foot?.Mesh is MyMesh picked)
            {
                // The cleared selection is compiled again with the render context, so the
                // highlight disappears on the next draw.
                picked.SelectedTriangles.Clear();
                picked.CompileSelected(Viewport.renderContext);
            }

            insole?.EnableDisableMaterial(InsoleTextureCheckBox.Checked);
            foot?.EnableDisableMaterial(FootTextureCheckBox.Checked);

            insole?.UpdateMapping();
            foot?.UpdateMapping();

            // Entities are regenerated before the bounding box is computed, so the box reflects
            // the updated geometry.
            Viewport.Entities.Regen();

            CalculateBoundingBoxCube();

            if (GridZCheckBox.Checked || GridYCheckBox.Checked)
            {
                updateGrid();
            }
            if (ViewFitCheckBox.Checked)
            {
                BuildGuideLines();
            }

            if (view != null)
            {
                // Only the Indeterminate state is acted on, and only to switch an orthographic
                // camera to perspective; Checked and Unchecked leave the projection as it is.
                switch (perspectiveCheckBox.CheckState)
                {
                    case CheckState.Indeterminate:
                        if (Viewport.Camera.ProjectionMode == projectionType.Orthographic)
                        {
                            // camera view is ortho and should be perspective
                            Viewport.Camera.ProjectionMode = projectionType.Perspective;
                            Viewport.AdjustNearAndFarPlanes();
                            Viewport.Refresh();
                        }
                        break;
                }
                if (view == viewType.Left)
                {
                    // The Left view is set from explicit direction vectors, Y and Z, instead of a
                    // named view type.
                    Viewport.SetView(Vector3D.AxisY, Vector3D.AxisZ, fit, animate ?? Viewport.AnimateCamera, 10, false);
                }
                else
                {
                    Viewport.SetView(view.Value, fit, animate ?? Viewport.AnimateCamera);
                }
            }
            else if (fit)
            {
                Viewport.ZoomFit();
            }

            Viewport.Refresh();
        }
        /// <summary>
        /// Replaces the scene extents with a cube centered on the union of all entity boxes, with a
        /// side equal to the longest extent. For example, min (0,0,0) and max (200,80,60) give
        /// center (100,40,30) and a side of 200, so the cube runs from (0,-60,-70) to
        /// (200,140,130).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CalculateBoundingBoxCube()
        {
            // The override is switched off first, so UpdateBoundingBox measures the entities' real
            // boxes; with no entities it stays off.
            Viewport.BoundingBox.OverrideSceneExtents = false;
            Viewport.Entities.UpdateBoundingBox();

            // if there are no entities on the display, do nothing
            if (Viewport.Entities.Count == 0)
            {
                return;
            }

            Point3D pMaxBB = null;
            Point3D pMinBB = null;
            foreach (Entity tempEntity in Viewport.Entities)
            {
                // The corners start as null and are folded over every entity's BoxMax and BoxMin
                // with Utils.ElementWise.
                pMaxBB = Utils.ElementWise(Math.Max, pMaxBB, tempEntity.BoxMax);
                pMinBB = Utils.ElementWise(Math.Min, pMinBB, tempEntity.BoxMin);
            }

            // When no corner was gathered, or both corners compare equal, the method returns
            // before overriding and the plain extents stay in use.
            if (pMaxBB == pMinBB || pMaxBB == null || pMinBB == null)
                    return;

            Point3D pCenterBB = (pMaxBB + pMinBB) / 2;
            // MaximumCoordinate of the difference is the largest of the three extents, which
            // becomes the cube's side.
            double MaxL = (pMaxBB - pMinBB).MaximumCoordinate;
            Point3D pdifBB = new Point3D(MaxL / 2, MaxL / 2, MaxL / 2);

            Point3D pkeepMaxBB = pCenterBB + pdifBB;
            Point3D pkeepMinBB = pCenterBB - pdifBB;

            Viewport.BoundingBox.Max = pkeepMaxBB;
            Viewport.BoundingBox.Min = pkeepMinBB;
            Viewport.BoundingBox.OverrideSceneExtents = true;

            Viewport.Entities.UpdateBoundingBox();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnCameraMoved(object _, ViewportLayout.CameraMoveEventArgs _2)
        {
            UpdateCursor();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async void openFileButton_Click(object sender, MouseEventArgs e)
        {
            try
            {
                if (Common.RtfLoader != null)
                {
                    // Takes the shared loader only when Common holds one, so rtfLoader is never
                    // set to null.
                    rtfLoader = Common.RtfLoader;
                }

                rfDialog rf = new rfDialog(rfDialog.fileType.RTF);
                rf.formSetupForOpen("RTF");
                DialogResult result = rf.ShowDialog();
                if (result == DialogResult.OK)
                {
                    // Passing true shows the RTF even when the ShowRtfOnFileOpen setting is off.
                    InitRtfLoader(rf.FileName, true);

                    checkBox_ShowRtf.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return;
            }
        }

        /// <summary>
        /// Resolves an RTF path from filePath, loads it into rtfLoader, and docks the loader in the
        /// viewport's bottom-right corner. A null path returns before anything else. Failures while
        /// resolving or loading are swallowed, but enabling the checkbox and positioning still run
        /// afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitRtfLoader(string filePath, bool alwaysShow)
        {
            if (filePath == null)
            {
                return;
            }

            try
            {
                string rtfFilePath = null;
                if (filePath.ToLower().EndsWith(".rtf") == false)
                {
                    // This isn't a file that INITIALLY has an RTF.
                    //
                    // make a rtf appear as close as possible to this file (name and path).
                    int lastSlashIdx = filePath.LastIndexOfAny(new[] { '\\', '/' });
                    int startFileNameIdx = lastSlashIdx + 1;

                    // The folder is everything before the last slash, of either kind.
                    string filesFolderPath = filePath.Substring(0, lastSlashIdx);

                    List<string> files = Directory.EnumerateFiles(filesFolderPath, "*.rtf").ToList();

                    if (files.Count == 0)
                    {
                        // no ".rtf" files can be found:
                        // Cut up to the first part of the name that is a number, and add ".rtf"
                        int splitIdx = filePath.IndexOfAny(@"0123456789".ToCharArray(), startFileNameIdx);
                        rtfFilePath = filePath.Substring(0, splitIdx) + ".rtf";
                    }
                    else if (files.Count == 1)
                    {
                        // if there's only one, it's the only rtf file in the directory,
                        // so a great first guess.
                        rtfFilePath = files[0];
                    }
                    else if (files.Count > 0)
                    {
                        // pick closest "times" file.
                        List<int> times = files.Select(
                            file =>
                            {
                                // startFileNameIdx belongs to the input path, but every candidate
                                // comes from the same folder, so the index also falls at the start
                                // of its file name. For example, p17.rtf yields 17.
                                int idx = file.IndexOfAny(@"0123456789".ToCharArray(), startFileNameIdx);

                                if (idx != -1)
                                {
                                    // The digits up to the next '.', or to the end, are parsed.
                                    // A candidate without a readable number scores 0.
                                    int stop = file.IndexOf('.', idx);
                                    if (stop == -1)
                                    {
                                        stop = file.Count();
                                    }

                                    return int.TryParse(file.Substring(idx, stop - idx), out int number) ? number : 0;
                                }
                                return 0;
                            }
                            ).ToList();

                        // The chosen file is the one at the index that IndexOfMax(false) returns
                        // over those scores.
                        rtfFilePath = files[times.IndexOfMax(false)];
                    }
                }
                else
                {
                    // the thing passed in is an .rtf file
                    rtfFilePath = filePath;
                }

                rtfLoader.rtfFilePath = rtfFilePath;
                rtfLoader.LoadRtfFile();
                rtfLoader.richTextBox_RTFLoader.Update();
                rtfLoader.Update();
            }
            catch (System.Exception)
            {
            }
            checkBox_ShowRtf.Enabled = true;

            rtfLoader.StartPosition = FormStartPosition.Manual;

            var p = Viewport.RectangleToScreen(Viewport.ClientRectangle);

            // The loader's bottom-right corner lands at the viewport's right edge, 40 pixels above
            // its bottom edge. For example, a viewport ending at (1600, 900) and a 300×200 loader
            // give the location (1300, 660).
            rtfLoader.Location = new System.Drawing.Point(p.Right - rtfLoader.Width, p.Bottom - rtfLoader.Height - (40));

            // The loader is shown only when a file actually loaded and either the setting allows
            // it or alwaysShow is set.
            if (rtfLoader.IsRtfFileLoaded && (Settings.Default.ShowRtfOnFileOpen != false || alwaysShow))
            {
                rtfLoader.Visible = true;
                checkBox_ShowRtf.Checked = true;
            }
        }
    }
}
