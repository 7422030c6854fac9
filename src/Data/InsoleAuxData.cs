/*
 * Holds an insole's auxiliary data (modifiers, foot and insole meshes, fit settings and preset
 * options) and moves it to and from JSON. When writing, if the basic and unmodified insole meshes
 * share one vertex-index array, the basic mesh's copy is left out so the array is written only
 * once. FromJsonFile then points the basic mesh back at the unmodified mesh's indices, so a
 * written file reloads with the two meshes sharing again. FullContactSettings carries the fit
 * parameters, with defaults set in its constructor, and is cloned shallowly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QuaviRio.Modification;
using YamlDotNet.Core;
using YamlDotNet.RepresentationModel;
using YamlDotNet.Serialization;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using Newtonsoft.Json.Converters;
using System.Collections;

namespace QuaviRio.Data
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class InsoleAuxData : QuaviRioAuxData
    {
        public ModifierInfo[] Modifiers;

        public QuaviRio.Utility.Data.CompressedMesh FootMesh;
        /// <summary>
        /// The JSON key is "UnmodifiedMesh", not the field name, so files must use that key for
        /// this mesh.
        /// </summary>
        [JsonProperty("UnmodifiedMesh")]
        public QuaviRio.Utility.Data.CompressedMesh UnmodifiedInsole;

        public QuaviRio.Utility.Data.CompressedMesh BasicInsole;

        public E_PerfectFitVersion PerfectFitVersion;

        public FullContactSettings FullContactSettings;

        public QuaviRio.Utility.Data.InsolePreset.InsolePresetOptions InsolePresetOptions;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone() => this.RecursiveClone<InsoleAuxData>();

        // Helper functions
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static InsoleAuxData FromJsonFile(string path)
        {
            var result = JsonConvert.DeserializeObject<InsoleAuxData>(File.ReadAllText(path));

            // Very important - need to link compressed mesh from UnmodifiedInsole together w/ BasicInsole
            CompressedMesh a = result.BasicInsole;
            CompressedMesh b = result.UnmodifiedInsole;

            // The indices are filled in only when the basic mesh has none of its own, which is the
            // state a shared-index write leaves it in; afterwards both meshes reference the same
            // array.
            if (a != null && b != null && a.VertexIndices == null)
                a.VertexIndices = b.VertexIndices;

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteToJsonFile(string path)
        {
            // FileMode.Create overwrites any existing file, and the using block closes the file
            // after writing.
            using (var stream = new FileStream(path, FileMode.Create))
                WriteAsJsonToStream(stream);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteAsJsonToStream(Stream stream, bool leaveOpen = false)
        {
            // If VertexIndices are shared by BasicInsole and UnmodifiedInsole,
            // don't serialize them separately
            var stack = new Stack<Action>();

            // Each restore action pushed onto the stack runs after the JSON is written, so any
            // change made only for serialization is undone.
            var ui = UnmodifiedInsole;
            var basic = BasicInsole;
            // This is a reference comparison, so only a truly shared array is dropped; equal but
            // separate arrays are both written.
            if (basic != null && ui != null && basic.VertexIndices == ui.VertexIndices)
            {
                var savedVertexIndices = Utils.Replace(ref basic.VertexIndices, null);
                // The lambda captures the basic mesh and its saved indices, so the shared array
                // can be put back after serialization.
                stack.Push(() => basic.VertexIndices = savedVertexIndices);
            }

            var json = JsonConvert.SerializeObject(this);

            // With leaveOpen false, disposing the writer also closes the caller's stream; pass
            // true to keep writing to it.
            using (var writer = new StreamWriter(stream, Encoding.UTF8, 4096, leaveOpen))
                writer.Write(json);

            // The actions are popped in reverse push order, returning the object to its pre-call
            // state.
            while (stack.Count > 0)
                stack.Pop()();
        }
    }



    [Serializable]
    public sealed class FullContactSettings : ICloneable
    {
        public string PresetName;
        public int FillSteps;
        public int SmoothSteps;
        public double MinFit;
        public double MaxFit;
        public double FadeStart;
        public double FadeStopOffset;
        public bool TightEdge;
        public bool ContourFitting;
        public string RegionShrinkwrapParams;
        public bool RegionShrinkwrapEnabled;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FullContactSettings()
        {
            // Fields not set here keep the language defaults: MinFit, FadeStopOffset and the two
            // unnamed flags are zero or false.
            FillSteps = 1;
            SmoothSteps = 6;
            MaxFit = 1;
            FadeStart = 0.5;
            ContourFitting = true;
            RegionShrinkwrapParams = "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Clone() => MemberwiseClone();

        /// <summary>A fresh instance with the defaults, so no caller shares one.</summary>
        public static FullContactSettings Default => new FullContactSettings();
    }
}
