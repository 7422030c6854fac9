/*
 * Reads an insole JSON file into a caller-supplied InsoleReadWriteOption and reports success as a
 * bool. The top-level value must be an array. Its first object supplies the header values. Each
 * later object maps the caller's InsoleSize key to an array, whose objects map the InsoleType key
 * to an object holding named points and a mapping-point list. InsoleSize and InsoleType must be
 * set before the call. Fields are written as they are read, so a failure part-way leaves the
 * earlier fields already changed. Every failure shows a message box and returns false.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using devDept.Geometry;

namespace QuaviRio.Insoles
{
    class InsoleLoader
    {
        // ReadInsoleInfoProcess
        public bool LoadInsole(QuaviRio.Utility.InsoleReadWriteOption i, string ad)
        {
            // Marks the root array's first object, which is read only as the header and never
            // searched for sizes.
            bool first = true;

            try
            {
                // A missing path is raised as FileNotFoundException so it reaches the same catch
                // and generic message as a missing size or type.
                if (!File.Exists(ad)) throw new FileNotFoundException();

                // A top-level JSON object instead of an array makes Parse throw, which the general
                // catch reports with the exception text.
                JArray root = JArray.Parse(File.ReadAllText(ad));

                foreach (JObject fileValue in root.Children<JObject>())
                {
                    if (first)
                    {
                        // A missing key yields null for this string cast, while the double casts
                        // below throw and end in the general catch.
                        i.InsoleFootDifference = (string)fileValue["Foot_Difference"];
                        i.InsoleTotalLength = (double)fileValue["Insole_Total_Length"];
                        i.InsoleMetatarsalLocation = (double)fileValue["Insole_Metatarsal_Location"];

                        first = false;
                        // Skips the size lookup for the header object.
                        continue;
                    }

                    // Looked up by the caller's InsoleSize string; an absent key is turned into
                    // FileNotFoundException, while a present non-array value fails the cast and
                    // lands in the general catch.
                    JArray objSizeArray = (JArray)fileValue[i.InsoleSize];
                    if (objSizeArray == null) throw new FileNotFoundException("해당 Insole Size: " + i.InsoleSize + "이(가) 없습니다.");

                    IEnumerable<JObject> jsonSizeChildren = JArray.Parse(objSizeArray.ToString()).Children<JObject>();
                    foreach (JObject fileSizeValue in jsonSizeChildren)
                    {
                        // Each size entry must hold the caller's InsoleType key, or the load fails
                        // through the FileNotFoundException path.
                        JObject objTypeArray = (JObject)fileSizeValue[i.InsoleType];
                        if (objTypeArray == null) throw new FileNotFoundException("해당 Insole Type: " + i.InsoleType + "이(가) 없습니다.");

                        // If the named key is absent, indexing gives null and ToString throws,
                        // which is reported by the general catch.
                        JObject objPointValue = JObject.Parse(objTypeArray["Selected_Insole_Point_1"].ToString());
                        if (objPointValue != null)
                        {
                            i.SelectedInsolePoint1 = new Point3D();
                            i.SelectedInsolePoint1.X = (double)objPointValue["x"];
                            i.SelectedInsolePoint1.Y = (double)objPointValue["y"];
                            i.SelectedInsolePoint1.Z = (double)objPointValue["z"];
                        }
                        else
                        {
                            throw new FileNotFoundException("해당 파일이 없거나, 파일의 구조가 다릅니다.");
                        }

                        objPointValue = JObject.Parse(objTypeArray["Selected_Insole_Point_2"].ToString());
                        if (objPointValue != null)
                        {
                            i.SelectedInsolePoint2 = new Point3D();
                            i.SelectedInsolePoint2.X = (double)objPointValue["x"];
                            i.SelectedInsolePoint2.Y = (double)objPointValue["y"];
                            i.SelectedInsolePoint2.Z = (double)objPointValue["z"];
                        }
                        else
                        {
                            throw new FileNotFoundException("해당 파일이 없거나, 파일의 구조가 다릅니다.");
                        }

                        objPointValue = JObject.Parse(objTypeArray["Selected_Insole_Point_3"].ToString());
                        if (objPointValue != null)
                        {
                            i.SelectedInsolePoint3 = new Point3D();
                            i.SelectedInsolePoint3.X = (double)objPointValue["x"];
                            i.SelectedInsolePoint3.Y = (double)objPointValue["y"];
                            i.SelectedInsolePoint3.Z = (double)objPointValue["z"];
                        }
                        else
                        {
                            throw new FileNotFoundException("해당 파일이 없거나, 파일의 구조가 다릅니다.");
                        }

                        objPointValue = JObject.Parse(objTypeArray["Insole_Back_Heel_Point"].ToString());
                        if (objPointValue != null)
                        {
                            i.InsoleBackHeelPoint = new Point3D();
                            i.InsoleBackHeelPoint.X = (double)objPointValue["x"];
                            i.InsoleBackHeelPoint.Y = (double)objPointValue["y"];
                            i.InsoleBackHeelPoint.Z = (double)objPointValue["z"];
                        }
                        else
                        {
                            throw new FileNotFoundException("해당 파일이 없거나, 파일의 구조가 다릅니다.");
                        }

                        // The points are copied in file order, so three entries in the file become
                        // a three-element array.
                        JArray objInsoleMappingPoints = (JArray)objTypeArray["Insole_Mapping_Points"];
                        List<Point3D> arr = new List<Point3D>();
                        foreach (JObject objMappingValue in (objInsoleMappingPoints).Children<JObject>())
                        {
                            Point3D p = new Point3D();
                            p.X = (double)objMappingValue["x"];
                            p.Y = (double)objMappingValue["y"];
                            p.Z = (double)objMappingValue["z"];
                            arr.Add(p);
                        }

                        i.InsoleMappingPoints = arr.ToArray();
                        // Returns after the first object of the size array, so later objects in
                        // that array and later root objects are never read.
                        return true;
                    }
                }

                // Reached only when the root holds just the header or every size array has no
                // objects, so only the header fields were set.
                return true;
            }
            catch (FileNotFoundException)
            {
                // Callers get only false; the specific exception message is not shown.
                MessageBox.Show("현재 저장된 깔창 파일들을 읽을 수 없습니다. (파일이 없거나, 파일 구조가 다릅니다).", "오류", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

                return false;
            }
        }
    }
}
