/*
 * Writes an insole's three selected points, back-heel point, mapping points and three header
 * measurements from an InsoleReadWriteOption into Resources\InsoleSizeProp.json under the
 * application folder. The file is a JSON array: its first object holds the header values, and each
 * later object maps a size key to an array of objects keyed by insole type. SyncInsoleFile is the
 * entry point; it calls CreateInsoleFile when the file is missing, and otherwise AddInsoleSize or
 * ReplaceInsoleType on each later entry before rewriting the file. All three builders emit the
 * same Point1, Point2, Point3, FixedBinding and DefauleMapping shape, so a change to one must be
 * repeated in the others.
 */
using QuaviRio.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace InsoleData
{
    class InsoleJsonExporter
    {
        /// <summary>
        /// Every value written is read from this option at the moment a builder runs, so the option
        /// must be filled in before SyncInsoleFile is called.
        /// </summary>
        private InsoleReadWriteOption _option;
        public InsoleJsonExporter(InsoleReadWriteOption option) { _option = option; }

        /// <summary>
        /// Each entry after the header triggers its own file write and message box, so a file with
        /// three size entries is rewritten three times. A file holding only the header object, or
        /// an empty array, is left unchanged and shows no message.
        /// </summary>
        public void SyncInsoleFile()
        {
            // Marks the first array element so it is skipped as the header rather than searched
            // for a size key.
            bool isHeader = true;
            // The Resources folder must already exist, or writing the new file fails with a
            // directory error.
            var filePath = Application.StartupPath + "\\Resources\\InsoleSizeProp.json";
            if (File.Exists(filePath))
            {
                JArray root = JArray.Parse(File.ReadAllText(filePath));
                foreach (JObject entry in root.Children<JObject>())
                {
                    if (isHeader) { isHeader = false; }
                    else
                    {
                        // The cast requires the size key, when present, to hold an array; any
                        // other JSON value throws here.
                        var sizes = (JArray)entry[_option.InsoleSize];
                        if (sizes == null)
                        {
                            // This entry has no key for the current size, so one is added holding
                            // a single object for the current type. This branch writes root as is
                            // and does not refresh the three header values.
                            AddInsoleSize(entry);
                            dynamic data = JsonConvert.DeserializeObject(File.ReadAllText(filePath));
                            data = root;
                            string json = JsonConvert.SerializeObject(data, Formatting.Indented);
                            File.WriteAllText(filePath, json);
                            MessageBox.Show("已更新文件: " + filePath, "成功", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            // Reset so that the loop over the freshly read file below treats its
                            // first item as the header; that loop sets the flag back to false, so
                            // the outer loop keeps skipping the header.
                            isHeader = true;
                            // This is a parsed copy of the size array; after the loop below the
                            // edited copy is put back on this entry in root.
                            JArray types = JArray.Parse(sizes.ToString());
                            // Every object in the size array gets the current type written into
                            // it. Example: with size "M" holding [{"A":{...}},{"B":{...}}] and
                            // type "A", the first object's A is replaced and the second gains an A
                            // beside its B.
                            foreach (JObject typeEntry in types.Children<JObject>())
                            {
                                // The cast to JObject means an existing type value that is not an
                                // object throws instead of being replaced.
                                if ((JObject)typeEntry[_option.InsoleType] != null)
                                {
                                    ReplaceInsoleType(typeEntry, true);
                                }
                                else
                                {
                                    ReplaceInsoleType(typeEntry, false);
                                }
                            }
                            // Stores the edited copy on root, so later outer iterations and any
                            // later write from root see this update.
                            entry[_option.InsoleSize] = types;
                            // Re-reads the file from disk, so it includes what earlier iterations
                            // wrote, and only the header and this one entry are changed before
                            // saving.
                            dynamic data = JsonConvert.DeserializeObject(File.ReadAllText(filePath));
                            foreach (JObject item in data.Children<JObject>())
                            {
                                // Entries are matched by position: data and root were parsed from
                                // the same file and keep the same length, so index 1 in root is
                                // index 1 in data.
                                if (isHeader)
                                {
                                    item["InsoleFootDifference"] = _option.InsoleFootDifference;
                                    item["TotalInsoleLength"] = _option.InsoleTotalLength;
                                    item["MetatarsalHeadPoint"] = _option.InsoleMetatarsalLocation;
                                    isHeader = false;
                                }
                                else if (((JArray)data).IndexOf(item) == root.IndexOf(entry)) { item[_option.InsoleSize] = types; }
                            }
                            // Indented output keeps the file readable; this write replaces the
                            // whole file.
                            string json = JsonConvert.SerializeObject(data, Formatting.Indented);
                            File.WriteAllText(filePath, json);
                            MessageBox.Show("已更新文件: " + filePath, "成功", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
            }
            else { CreateInsoleFile(filePath); }
        }
        /// <summary>
        /// Builds a two-element array: the header object, then one entry for the current size
        /// containing one object for the current type.
        /// </summary>
        private void CreateInsoleFile(string path)
        {
            var root = new JArray
            {
                new JObject
                {
                    { "InsoleFootDifference", _option.InsoleFootDifference},
                    { "TotalInsoleLength",  _option.InsoleTotalLength},
                    { "MetatarsalHeadPoint", _option.InsoleMetatarsalLocation} },
                new JObject {
                    { _option.InsoleSize, new JArray {
                        new JObject { { _option.InsoleType, new JObject {
                            { "Point1", new JObject {
                                { "X", _option.SelectedInsolePoint1.X },
                                { "Y", _option.SelectedInsolePoint1.Y },
                                { "Z", _option.SelectedInsolePoint1.Z }
                            } },
                            { "Point2", new JObject {
                                { "X", _option.SelectedInsolePoint2.X },
                                { "Y", _option.SelectedInsolePoint2.Y },
                                { "Z", _option.SelectedInsolePoint2.Z }
                            } },
                            { "Point3", new JObject {
                                { "X", _option.SelectedInsolePoint3.X },
                                { "Y", _option.SelectedInsolePoint3.Y },
                                { "Z", _option.SelectedInsolePoint3.Z }
                            } },
                            { "FixedBinding",new JObject {
                                { "X", _option.InsoleBackHeelPoint.X },
                                { "Y", _option.InsoleBackHeelPoint.Y },
                                { "Z", _option.InsoleBackHeelPoint.Z }
                            } },
                            { "DefauleMapping",new JArray(_option.InsoleMappingPoints.ToList().Select(p=> new JObject { { "X", p.X }, { "Y", p.Y },{ "Z", p.Z } })) }
                        }
                        }
                    }
                    }
                }
                }
            };
            // Opening in append mode creates the file when it is absent, which is the only case in
            // which this method is called.
            using (var writer = new StreamWriter(path, true))
            {
                // StreamWriter.Write(object) writes the token's ToString result, which Json.NET
                // formats as indented JSON.
                writer.Write(root);
                MessageBox.Show("已创建并写入文件: " + _option.InsoleSize + _option.InsoleType + " 到 " + path, "成功", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// Writes the current points under the type key of one object from a size array.
        /// </summary>
        private void ReplaceInsoleType(JObject entry, bool hasExisting)
        {
            // Removing first means a type key that already exists moves to the end of the object's
            // property order; without removal the indexer would replace the value in place.
            if (hasExisting) { entry.Remove(_option.InsoleType); }
            entry[_option.InsoleType] = new JObject {
                        { "Point1", new JObject {
                            { "X", _option.SelectedInsolePoint1.X },
                            { "Y", _option.SelectedInsolePoint1.Y },
                            { "Z", _option.SelectedInsolePoint1.Z }
                        } },
                        { "Point2", new JObject {
                            { "X", _option.SelectedInsolePoint2.X },
                            { "Y", _option.SelectedInsolePoint2.Y },
                            { "Z", _option.SelectedInsolePoint2.Z }
                        } },
                        { "Point3", new JObject {
                            { "X", _option.SelectedInsolePoint3.X },
                            { "Y", _option.SelectedInsolePoint3.Y },
                            { "Z", _option.SelectedInsolePoint3.Z }
                        } },
                        { "FixedBinding",new JObject {
                            { "X", _option.InsoleBackHeelPoint.X },
                            { "Y", _option.InsoleBackHeelPoint.Y },
                            { "Z", _option.InsoleBackHeelPoint.Z }
                        } },
                        { "DefauleMapping",new JArray(_option.InsoleMappingPoints.ToList().Select(x=> new JObject { { "X", x.X }, { "Y", x.Y },{ "Z", x.Z } })) }
                    };
        }
        /// <summary>
        /// Sets the size key on a file entry to a new one-element array, overwriting anything
        /// already stored under that key.
        /// </summary>
        private void AddInsoleSize(JObject entry)
        {
            entry[_option.InsoleSize] = new JArray {
                        new JObject { { _option.InsoleType, new JObject {
                            { "Point1", new JObject {
                                { "X", _option.SelectedInsolePoint1.X },
                                { "Y", _option.SelectedInsolePoint1.Y },
                                { "Z", _option.SelectedInsolePoint1.Z }
                            } },
                            { "Point2", new JObject {
                                { "X", _option.SelectedInsolePoint2.X },
                                { "Y", _option.SelectedInsolePoint2.Y },
                                { "Z", _option.SelectedInsolePoint2.Z }
                            } },
                            { "Point3", new JObject {
                                { "X", _option.SelectedInsolePoint3.X },
                                { "Y", _option.SelectedInsolePoint3.Y },
                                { "Z", _option.SelectedInsolePoint3.Z }
                            } },
                            { "FixedBinding",new JObject {
                                { "X", _option.InsoleBackHeelPoint.X },
                                { "Y", _option.InsoleBackHeelPoint.Y },
                                { "Z", _option.InsoleBackHeelPoint.Z }
                            } },
                            { "DefauleMapping",new JArray(_option.InsoleMappingPoints.ToList().Select(x=> new JObject { { "X", x.X }, { "Y", x.Y },{ "Z", x.Z } })) }
                        }
                        }
                    }
                    };
        }
    }
}
