using System;

namespace QuaviRio {
  public class FileType {
    /// <summary>
    /// The getter runs on each read, so the text is produced fresh every time Description is used.
    /// </summary>
    public string Description => descriptionGetter();
    private Func<string> descriptionGetter;

    public bool ImportSupported => importRequirement.HasValue;
    private OurFeatures? importRequirement;

    public bool ExportSupported => exportRequirement.HasValue;
    private OurFeatures? exportRequirement;

    /// <summary>
    /// Reads .Value, so this throws when no import requirement was given; ImportAllowed checks
    /// ImportSupported first and the &amp;&amp; skips this call in that case.
    /// </summary>
    public OurFeatures ImportRequirement => importRequirement.Value;
    public OurFeatures ExportRequirement => exportRequirement.Value;

    public readonly string[] Extensions;

    public bool ImportAllowed => ImportSupported && MainForm.IsFeaturePresent(ImportRequirement);
    public bool ExportAllowed => ExportSupported && MainForm.IsFeaturePresent(ExportRequirement);

    public FileType(string extensions, Func<string> description, OurFeatures? importReq = default(OurFeatures?), OurFeatures? exportReq = default(OurFeatures?)) {
      descriptionGetter = description;
      // Splits on '|', so "jpg|jpeg" gives {"jpg", "jpeg"} and an empty string gives one empty
      // element.
      Extensions = extensions.Split (new char [] { '|' });
      importRequirement = importReq;
      exportRequirement = exportReq;
    }
  }
}
