/*
 * Loads meshes into the application and derives measurements from them. LoadMeshFile picks a
 * reader by the given file type: encrypted .cmoa archives, zip archives (asking the user when
 * several meshes qualify), single STL/OBJ/DAT files, or an image turned into a textured rectangle.
 * Archive contents go to a fixed temp folder that is emptied first and deleted afterwards.
 * Optional auxiliary data travels back through out parameters. ReconstructSurface starts
 * ball-pivoting on a work piece's mesh in the background. XYSectionMinMaxX reports the X extent of
 * a horizontal section.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Ionic.Zip;
using QuaviRio.Data;
using QuaviRio.Forms;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Eyeshot.Triangulation;
using devDept.Geometry;
using devDept.Graphics;

namespace QuaviRio
{
	public partial class MainForm : Form
	{
		/// <summary>
		/// Rebuilds the work piece's surface from its own vertices as a point cloud. The
		/// triangulator runs asynchronously through the viewport. The result is handled by
		/// completion.OnWorkCompleted, which is subscribed before StartWork so that the finish
		/// event cannot be missed. The completion object carries the target piece and source mesh
		/// to that handler.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        private void ReconstructSurface(WorkPiece desiredWorkPiece, double factor)
        {
            var completion = new BallPivotingCompletion();
            completion.Owner2 = this;
            completion.TargetPiece = desiredWorkPiece;
            completion.SourceMesh = completion.TargetPiece.Mesh;
            int nTriangles = completion.SourceMesh.Triangles.Length;

            // Next comes the code to automagically count the average area of the faces of the mesh. This information will be used to get a sensible default value for the BallPivot algorithm.
            double[]
                faceAreas = new double[nTriangles];
            foreach (var item in completion.SourceMesh.Triangles.WithIndex()) {
                var triangle = item.Item1;
                var index = item.Item2;
                var p1 = completion.SourceMesh.Vertices[triangle.V1];
                var p2 = completion.SourceMesh.Vertices[triangle.V2];
                var p3 = completion.SourceMesh.Vertices[triangle.V3];
                var v1 = new Vector3D(p1, p2);
                var v2 = new Vector3D(p1, p3);
                // The cross product length is the area of the parallelogram spanned by the two
                // edges. For edges (1,0,0) and (0,2,0) it is 2.
                var faceArea = Vector3D.Cross(v1, v2).Length;
                faceAreas[index] = faceArea;
            }
            // The square root turns the mean area into a length scale. If every face gives 2,
            // averageArea is about 1.414, and a factor of 0.5 hands about 0.707 to BallPivoting.
            double averageArea = Math.Sqrt(faceAreas.Average());
            var cloud = new PointCloud(completion.SourceMesh.Vertices);
            completion.Triangulator = new BallPivoting(cloud, averageArea*factor);
            completion.Triangulator.OutputType = Mesh.natureType.RichSmooth;
            Viewport.WorkCompleted += completion.OnWorkCompleted;
            Viewport.StartWork(completion.Triangulator);
        } 

        /// <summary>
        /// Reads meshes with the same interface for regular (STL, OBJ)  files, .cmoa and .zip files
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Mesh LoadMeshFile(string filePath, FileType fileType, ViewportLayout vp,
        out InsoleAuxData aux,
        out string subFile  // used only for zip files.
        )
        {
            // Being a constant true, this always routes the zip library's status messages to the
            // console.
            const bool ourDebug = true;
            Mesh mesh = null;
            // Both out parameters start as null, so callers see null on every path that returns
            // early or throws.
            aux = null;
            subFile = null;
            string extension = Path.GetExtension(filePath).ToLower();

            // The .cmoa branch reads an AES-256 protected zip. It requires exactly one entry with
            // the zipped-mesh extension, and any other count throws.
            if (fileType == FileTypes.CMOA)
            {
                string tempDir = Path.Combine(Path.GetTempPath(), "cabinetcmoa");
                try
                {
                    var extraction = new ArchiveExtractionState();
                    // The folder is emptied before use and deleted in the finally block, so
                    // leftovers from an earlier load cannot be read as this file's content.
                    CreateAndEmptyDir(tempDir);
                    extraction.Prefix = "";
                    using (var zip = ZipFile.Read(filePath))
                    {
                        zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                        zip.Password = ArchiveCredentials.TextConstants.PrimaryText;
                        if (ourDebug) zip.StatusMessageTextWriter = Console.Out;
                        var entriesWithExtension = zip.Entries.Where(entry => CompareFileNames(Path.GetExtension(entry.FileName), Path.GetExtension(QuaviRio.Utility .SharedResources.FN_ZippedMesh), false)).ToArray();
                        if (entriesWithExtension.Length != 1) throw new InvalidOperationException(QuaviRio.Utility.SharedResources.Message_UnsupportedFileContent);
                        var zipEntryOfInterest = entriesWithExtension[0];
                        // The mesh entry's name without its extension becomes the prefix. Only
                        // entries accepted by MatchesPrefix are extracted, which lets the mesh and
                        // its sibling aux file share one base name.
                        extraction.Prefix = Path.GetFileNameWithoutExtension(zipEntryOfInterest.FileName);
                        foreach (var entry in zip.Entries.Where(extraction.MatchesPrefix).ToArray())
                        {
                            // Each entry's path is resolved against the temp folder before
                            // extraction. An entry that would land outside it aborts the whole
                            // load.
                            if (!IsEntryWithinFolder(tempDir, entry.FileName))
                                throw new InvalidOperationException(QuaviRio.Utility.SharedResources.Message_UnsupportedFileContent);
                            entry.Extract(tempDir);
                        }
                    }
                    // Both paths are rebuilt from the prefix plus the extensions of the reference
                    // file names, matching what was just extracted.
                    string stlFilePath = Path.Combine(tempDir, extraction.Prefix + Path.GetExtension(QuaviRio.Utility.SharedResources.FN_ZippedMesh));
                    var cmoaAuxDataFilePath = Path.Combine(tempDir, extraction.Prefix + Path.GetExtension(QuaviRio.Utility.SharedResources.FN_ZippedAuxData));
                    var readStl = new ReadSTL(stlFilePath);
                    readStl.DoWork();
                    // Only the first entity the reader produces is used, and it is cast to Mesh.
                    mesh = (Mesh) readStl.Entities[0];
                    readStl.Stream.Dispose();
                    // A .cmoa load always reads aux data from the extracted JSON file.
                    aux = InsoleAuxData.FromJsonFile(cmoaAuxDataFilePath);
                }
                finally
                {
                    DeleteDir(tempDir);
                }
            }

            else if (fileType == FileTypes.ZIP) 
            {
                // we need to extract the mesh from the zip file. If there is more than one we allow the user to decide which 
                // one to load
                string tempDir = Path.Combine(Path.GetTempPath(), "cabinetzip");
                try
                {
                    CreateAndEmptyDir(tempDir);
                    string subFile_ = "";
                    using (var zip = ZipFile.Read(filePath))
                    {
                        var extraction = new ZipExtractionState();
                        // Plain zips use the weaker PKZip scheme with a different credential from
                        // the .cmoa branch.
                        zip.Encryption = EncryptionAlgorithm.PkzipWeak;
                        zip.Password = ArchiveCredentials.TextConstants.SecondaryText;
                        if (ourDebug) zip.StatusMessageTextWriter = Console.Out;
                        ZipEntry[] objFiles = zip.Entries.Where(entry => CompareFileNames(Path.GetExtension(entry.FileName), Path.GetExtension(QuaviRio.Utility.SharedResources.FN_ZippedMesh), false)).ToArray();
                        int zipIndex;
                        // One candidate is taken directly. Several make the user pick from a list,
                        // and cancelling returns null, leaving subFile null. Zero candidates
                        // throw.
                        switch (objFiles.Length)
                        {
                            case 1:
                                zipIndex = 0;
                                break;
                            case int x when x > 1:
                                var tempNames = objFiles.Select(e => e.FileName).ToArray();
                                var zipEntry = new ListPrompt(QuaviRio.Utility.SharedResources.Message_SelectMeshFileInArchive, QuaviRio.Utility.SharedResources.Caption_LoadingFile, tempNames) ;
                                if (zipEntry.ShowDialog(vp.TopLevelControl) == DialogResult.OK)
                                {
                                    zipIndex = zipEntry.SelectedIndex;
                                }
                                else return null;
                                break;
                            default:
                                throw new InvalidOperationException(QuaviRio.Utility .SharedResources.Message_UnsupportedFileContent);
                        }
                        subFile_ = objFiles[zipIndex].FileName;
                        extraction.Prefix = Path.GetFileNameWithoutExtension(subFile_);
                        foreach (var entry in zip.Entries.Where(extraction.MatchesPrefix).ToArray())
                        {
                            if (!IsEntryWithinFolder(tempDir, entry.FileName))
                                throw new InvalidOperationException(QuaviRio.Utility.SharedResources.Message_UnsupportedFileContent);
                            entry.Extract(tempDir);
                        }
                    } 
                    // Assigned only after every entry has been extracted, so an exception leaves
                    // the caller's subFile null.
                    subFile = subFile_; // copied to output parameter when there are no exceptions.
                    var objFile = Path.GetExtension(subFile_).ToLower();
                    string objFilePath = Path.Combine(tempDir, subFile_);
                    // The selected entry's lowercased extension decides the reader: the GPS
                    // extension is read as OBJ with materials, the STL constant as STL. Anything
                    // else throws.
                    if (objFile == QuaviRio.Utility.SharedResources.GPS_FileExtension )
                    {
                        var readObj = new ReadOBJ(objFilePath);
                        readObj.DoWork();
                        readObj.FillMaterials(vp);
                        mesh = (Mesh)readObj.Entities[0];
                        readObj.Stream.Dispose();
                    } else if (objFile == QuaviRio.Utility.SharedResources.FN_ZippedStlMesh) 
                    {
                        var readStl = new ReadSTL(objFilePath);
                        readStl.DoWork();
                        mesh = (Mesh)readStl.Entities[0];
                        readStl.Stream.Dispose();
                    }
                    else throw new InvalidOperationException();
                }
                finally
                {
                    DeleteDir(tempDir);
                }
            }                    

            else {
                // Sidecar files share the mesh's base name. A .aux JSON file takes precedence, and
                // a .asmmet XML file is used only when no .aux exists. Either gives aux data
                // before the mesh itself is read.
                string auxDataFilePath = Path.ChangeExtension(filePath, ".aux") ; // may exist for  PLY, STL, OBJ, and DAT files

                string asmMetFilePath = Path.ChangeExtension(filePath, ".asmmet") ; // may exist for  PLY, STL, OBJ, and DAT files
                if (File.Exists(auxDataFilePath))
                    aux = InsoleAuxData.FromJsonFile(auxDataFilePath);
                else if (File.Exists(asmMetFilePath))
                {
                    aux = new InsoleAuxData();
                    aux.Metrics = Utils.ReadFromXmlFile<AuxMetrics>(asmMetFilePath);
                }

                if (fileType == FileTypes.STL) 
                {
                    var readStl = new ReadSTL(filePath);
                    readStl.DoWork();
                    mesh = (Mesh) readStl.Entities[0];
                    readStl.Stream.Dispose();
                }                
                else if (fileType == FileTypes.OBJ) 
                {
                    // Unlike the zip branch, this constructs the OBJ reader with an extra false
                    // argument.
                    var readObj = new ReadOBJ(filePath, false);
                    readObj.DoWork();
                    readObj.FillMaterials(vp);
                    mesh = (Mesh) readObj.Entities[0];
                    readObj.Stream.Dispose();
                }                
                else if (fileType == FileTypes.VorumDAT) 
                {
                    // DAT import is gated by a feature check, and a null result from the loader is
                    // reported as unsupported content.
                    if (!IsFeaturePresent(OurFeatures.ImportVorumDAT))
                        throw new InvalidOperationException(QuaviRio.Utility.SharedResources.Message_UnsupportedFileExtension);
                    mesh = Utils.LoadMeshFromVorumDatFile(filePath);
                    if (mesh == null)
                        throw new InvalidOperationException(SharedResources.Message_UnsupportedFileContent);
                }
                else if (fileType == FileTypes.ImageFile) 
                {
                    // The image becomes a flat rectangle one unit per pixel, lifted to z = 0.1 on
                    // the XY plane. It carries the image as a non-repeating material registered in
                    // the viewport under a fixed name.
                    var image = new Bitmap(filePath);
                    Plane plane = Plane.XY;
                    plane.Origin = new Point3D(0,0, 0.1);
                    var imageMaterial = new Material(image);
                    imageMaterial.RepeatX = false;
                    imageMaterial.RepeatY = false;
                    vp.Materials.Add(AS_IMAGE_MATERIAL_NAME, imageMaterial);
                    List<Point2D> outline = new List<Point2D>();
                    outline.Add(new Point2D(0,0));
                    outline.Add(new Point2D(0, image.Height));
                    outline.Add(new Point2D(image.Width,image.Height));
                    outline.Add(new Point2D(image.Width, 0));
                    // The first corner is repeated to close the outline.
                    outline.Add(new Point2D(0, 0));
                    mesh = Mesh.CreatePlanar(plane, outline, Mesh.natureType.Smooth);

                    mesh.MaterialName = AS_IMAGE_MATERIAL_NAME;
                    double maxSide = Math.Max(image.Width, image.Height);
                    // Texture scale is each side over the longer side. An 800 x 600 image gives 1
                    // and 0.75, keeping the aspect ratio.
                    TextureMappingData mapping = new TextureMappingData(textureMappingType.Planar, image.Width / maxSide, image.Height / maxSide, new Point3D(0, 0), new Point3D(image.Width, image.Height), new Identity());
                    mesh.ApplyTextureMapping(mapping);

                    // Existing sidecar aux data is kept and only gains texture info. Otherwise a
                    // new record marked as a foot texture is created.
                    if (aux == null) 
                        aux = new InsoleAuxData { FileKind = FileKind.FootTexture };

                    aux.FootTextureInfo = new TextureInfo
                    {
                        Image = image,
                        ImageFile = Path.GetFileName(filePath),
                        TextureMappingData = mapping,
                        IsActive = true,
                        TextureTransformation = new Identity(),
                    };
                }
                else 
                    throw new InvalidOperationException(SharedResources.Message_UnsupportedFileExtension);
            }

            // If even one vertex has positive X, every X is negated, mirroring the mesh across the
            // YZ plane. A mesh spanning X from -5 to 3 ends up spanning -3 to 5.
            if (mesh .Vertices .Any(p => p.X > 0)) 
                mesh.Vertices = mesh.Vertices.Select(p => new Point3D(-p.X, p.Y, p.Z)).ToArray();

            return mesh;
        }

        /// <summary>
        /// Checks that an archive entry name resolves to a path inside baseDir.
        /// </summary>
        private static bool IsEntryWithinFolder(string baseDir, string entryName)
        {
            // The root is normalised to end in exactly one separator. Without it, a folder such as
            // "cabinetzip2" would pass as being inside "cabinetzip".
            string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(Path.Combine(root, entryName));
            // The comparison ignores case. An entry like "../x.stl" resolves above the root and
            // returns false.
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        ///  Returns the minimum and maximum X of the section of the mesh at height z.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public (double minimum, double maximum) /* Item1 is minimum, Item2 is maximum */ XYSectionMinMaxX(Mesh mesh, double z)
        {
            // Sections the mesh with the horizontal plane at height z, using a 1e-12 tolerance.
            // Then it gathers the X of every vertex of every resulting entity. The sequence is
            // lazy, so each later pass over it evaluates the section again.
            var xValues = mesh.Section(new Plane(new Point3D(0, 0, z), Vector3D.AxisZ), 1e-12).SelectMany(e => e.Vertices).Select(p => p.X);
            // Both values stay NaN when the plane does not cut the mesh.
            double min = double.NaN; double max = double.NaN;
            if (xValues.Any()) {
                min = xValues.First(); max = min;
                foreach (var x in xValues.Skip(1)) 
                {
                    if (x < min) min = x;
                    if (x > max) max = x;
                }
            }
            return (minimum: min, maximum: max);
        }
    }
}
