/*
 * Builds a data-entry form at run time from an XML list of component descriptions kept under the
 * user's application data folder, then turns the entered values into a monospace text summary. The
 * constructor runs the designer setup and then InitializeConfiguration, which loads the list (or
 * writes a default one) and calls ResizeGUI once. ResizeGUI creates one control per entry in list
 * order and keeps each control in a list for its kind. When the configured button is clicked,
 * OnBtnOKClick walks the same entries again and uses per-kind counters as indexes into those
 * lists, so both passes must see the same Components list. It writes the result into rtfMessage
 * and sets DialogResult to OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using UtilityResources = QuaviRio.Utility.SharedResources;

namespace QuaviRio
{
    public class Form_OrderSummary : Form
    {
        #region Class Specific Items - Component Detection

        /// <summary>
        /// Receives the summary built by OnBtnOKClick. Each OK click replaces it with a new
        /// RichTextBox, so callers should read it after the dialog returns OK.
        /// </summary>
        public RichTextBox rtfMessage = new RichTextBox();

        /// <summary>
        /// Guards InitializeConfiguration so controls are generated only once. It is cleared only
        /// after ResizeGUI has run, so declining the default configuration leaves it true.
        /// </summary>
        bool InitFirst = true;

        /// <summary>
        /// Component descriptions in file order. OnBtnOKClick relies on the nth entry of a given
        /// kind matching the nth control that ResizeGUI stored for that kind.
        /// </summary>
        List<ComponentInfo> Components = new List<ComponentInfo>();

        XmlSerializer serializer = new XmlSerializer(typeof(List<ComponentInfo>));

        ComponentResourceManager resources = new ComponentResourceManager(typeof(Form_OrderSummary));

        /// <summary>
        /// Each list holds the generated controls of one kind, in the order their entries appear in
        /// Components. OnBtnOKClick indexes them with its per-kind counters.
        /// </summary>
        List<Label> labels = new List<Label>();
        List<TextBox> textBoxes = new List<TextBox>();
        List<ComboBox> comboBoxes = new List<ComboBox>();
        List<DateTimePicker> datePickers = new List<DateTimePicker>();
        List<RichTextBox> gridBoxes = new List<RichTextBox>();
        List<PictureBox> pictureBoxes = new List<PictureBox>();
        List<CheckBox> checkBoxes = new List<CheckBox>();
        /// <summary>
        /// ResizeGUI replaces this when the configuration has a Button entry. The instance created
        /// here is not added to Controls.
        /// </summary>
        Button btnOK = new Button();

        IContainer components = null;

        const MessageBoxOptions TaskModal = (MessageBoxOptions)0x2000;

        #endregion Class Specific Items - Component Detection

        #region Constructor

        public Form_OrderSummary()
        {
            // Runs first so the size set by the form's resources is in place before ResizeGUI
            // reads Width for MaximumSize.
            InitializeComponent();

            // Initial Configuration
            InitFirst = true;
            InitializeConfiguration();
        }

        #endregion Constructor
        #region Class Specific Items - Component Detection
        /// <summary>
        /// Reads the component configuration from the Application Data Settings directory.
        /// A configuration file found in the older location is moved there first;
        /// without a file a default configuration is written.
        /// </summary>
        void InitializeConfiguration()
        {
            // Later calls return here, so controls are not generated twice.
            if (!InitFirst) return;

            // Initial Configuration
            string app_Data_Path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // The configuration lives in a fixed subfolder of the roaming application data folder.
            // CreateDirectory does nothing if the folder already exists.
            string storage_Path = app_Data_Path + @"\Com.LanroRix\QuaviRio\";
            string config_file = storage_Path + FileNames.CONFIG_XML;

            Directory.CreateDirectory(storage_Path);

            // A file sitting directly in the application data root is moved into the subfolder
            // only when the subfolder has none yet. A file already in the new place therefore
            // takes priority, and the old one stays where it is.
            string quaviRioLocationConfigFile = app_Data_Path + @"\" + FileNames.CONFIG_XML;
            if ((!File.Exists(config_file)) && File.Exists(quaviRioLocationConfigFile))
                File.Move(quaviRioLocationConfigFile, config_file);

            if (File.Exists(config_file))
            {
                try
                {
                    // Cleared before reading. If Deserialize throws, the assignment is skipped and
                    // the list stays empty, so the defaults in the catch branch are added to an
                    // empty list.
                    Components.Clear();
                    using (StreamReader reader = new StreamReader(config_file))
                    {
                        // DTD processing is prohibited and no resolver is set, so reading the file
                        // does not load external entities or documents.
                        XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                        Components = (List<ComponentInfo>)serializer.Deserialize(XmlReader.Create(reader, settings));
                        reader.Close();
                    }
                }
                catch (Exception x)
                {
                    // Any read or parse failure asks the user what to do. Yes rebuilds the default
                    // entries and overwrites the file. No returns before ResizeGUI, leaving the
                    // form without generated controls.
                    if (MessageBox.Show(x.Message + "\r\nFirst time executing this system? return to default configuration?", FileNames.ERROR_1,
                        MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        // The default holds a label and the order ID text box that
                        // checkValidations requires. It has no Button entry, so no OK button is
                        // created from it.
                        Components.Add(new ComponentInfo(
                            "txtOrderIDLabel",
                            new ComponentType(
                                "MsoForms.Label",
                                "Order ID:",
                                "Control",
                                "",
                                "Control"),
                            "",
                            null));
                        Components.Add(new ComponentInfo(
                            "txtOrderID",
                            new ComponentType(
                                "MsoForms.TextBox",
                                "Text",
                                "Control",
                                "",
                                "Control"),
                            "",
                            null));

                        // StreamWriter replaces the unreadable file's contents with the default
                        // list.
                        using (TextWriter writer = new StreamWriter(config_file))
                        {
                            serializer.Serialize(writer, Components);
                            writer.Close();
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else
            {
                // With no file at all, the same two defaults are used and written, so the next
                // start reads them from disk.
                Components.Add(new ComponentInfo(
                    "txtOrderIDLabel",
                    new ComponentType(
                        "MsoForms.Label",
                        "Order ID:",
                        "Control",
                        "",
                        "Control"),
                    "",
                    null));
                Components.Add(new ComponentInfo(
                    "txtOrderID",
                    new ComponentType(
                        "MsoForms.TextBox",
                        "Text",
                        "Control",
                        "",
                        "Control"),
                    "",
                    null));
                using (TextWriter writer = new StreamWriter(config_file))
                {
                    serializer.Serialize(writer, Components);
                    writer.Close();
                }
            }

            // ResizeGUI runs only on this first successful pass. Clearing the flag makes any later
            // call return at the top.
            if (InitFirst)
            {
                ResizeGUI();
                InitFirst = false;
            }
        }

        /// <summary>
        /// Fallback values that ApplyCommonProperties uses when a size or position string is
        /// present but is not an integer.
        /// </summary>
        DefaultAttributeValues DAV = new DefaultAttributeValues(200, 20, 200, 25);

        /// <summary>
        /// Copies the settings shared by every control kind. Each property sits in its own try
        /// block, so one bad value leaves only that property unchanged while the rest still apply.
        /// An empty string means the control keeps its default.
        /// </summary>
        void ApplyCommonProperties(ComponentInfo information, Control item)
        {
            try
            {
                if (!String.IsNullOrEmpty(information.Name))
                    item.Name = information.Name;
            }
            catch { }

            try
            {
                if (!String.IsNullOrEmpty(information.Text))
                    item.Text = information.Text;
            }
            catch { }

            try
            {
                if (!String.IsNullOrEmpty(information.ComponentType.Width))
                {
                    int lresult;
                    // For example, Width "250" gives 250, "abc" falls back to DAV.Width, and an
                    // empty value leaves the width untouched.
                    item.Width = Int32.TryParse(information.ComponentType.Width, out lresult) ? lresult : DAV.Width;
                }
            }
            catch { }

            try
            {
                if (!String.IsNullOrEmpty(information.ComponentType.Height))
                {
                    int lresult;
                    item.Height = Int32.TryParse(information.ComponentType.Height, out lresult) ? lresult : DAV.Height;
                }
            }
            catch { }

            try
            {
                if (!String.IsNullOrEmpty(information.ComponentType.Left))
                {
                    int lresult;
                    item.Left = Int32.TryParse(information.ComponentType.Left, out lresult) ? lresult : DAV.Left;
                }
            }
            catch { }

            try
            {
                if (!String.IsNullOrEmpty(information.ComponentType.Top))
                {
                    int lresult;
                    item.Top = Int32.TryParse(information.ComponentType.Top, out lresult) ? lresult : DAV.Top;
                }
            }
            catch { }

            try
            {
                // Color.FromName expects a known color name such as "Red".
                if (!String.IsNullOrEmpty(information.ComponentType.ForeColor))
                    item.ForeColor = Color.FromName(information.ComponentType.ForeColor);
            }
            catch { }

            try
            {
                if (!String.IsNullOrEmpty(information.ComponentType.BackColor))
                    item.BackColor = Color.FromName(information.ComponentType.BackColor);
            }
            catch { }

            try
            {
                // The font is rebuilt only if at least one of the three values is set, and unset
                // parts keep the control's current font. For example, FontSize "12" alone changes
                // only the size and keeps the family and style.
                if (!String.IsNullOrEmpty(information.ComponentType.FontStyle) ||
                    !String.IsNullOrEmpty(information.ComponentType.FontSize) ||
                    !String.IsNullOrEmpty(information.ComponentType.FontFamily))
                {
                    FontStyle flg_style = item.Font.Style;
                    float flg_size = item.Font.Size;
                    FontFamily flg_Family = item.Font.FontFamily;

                    if (!String.IsNullOrEmpty(information.ComponentType.FontStyle))
                        flg_style = (FontStyle)Enum.Parse(typeof(FontStyle), information.ComponentType.FontStyle);

                    if (!String.IsNullOrEmpty(information.ComponentType.FontSize))
                    {
                        float l_size;
                        // A non-numeric size keeps the current size instead of failing.
                        flg_size = Single.TryParse(information.ComponentType.FontSize, out l_size) ? l_size : flg_size;
                    }

                    if (!String.IsNullOrEmpty(information.ComponentType.FontFamily))
                        flg_Family = new FontFamily(information.ComponentType.FontFamily);

                    item.Font = new Font(flg_Family, flg_size, flg_style);
                }
            }
            catch { }
        }

        /// <summary>
        /// Applies the common properties first, then the label-only border and alignment. TextAlign
        /// takes ContentAlignment names such as "MiddleLeft".
        /// </summary>
        void ApplyLabelSpeceficProperties(ComponentInfo information, Label item)
        {
            ApplyCommonProperties(information, item);

            try
            {
                if (!String.IsNullOrEmpty(information.ComponentType.BorderStyle))
                    item.BorderStyle = (BorderStyle)Enum.Parse(typeof(BorderStyle), information.ComponentType.BorderStyle);
            }
            catch { }

            try
            {
                if (!String.IsNullOrEmpty(information.ComponentType.TextAlign))
                    item.TextAlign = (ContentAlignment)Enum.Parse(typeof(ContentAlignment), information.ComponentType.TextAlign);
            }
            catch { }
        }

        /// <summary>
        /// TextAlign for text boxes takes HorizontalAlignment names (Left, Right, Center), unlike
        /// labels.
        /// </summary>
        void ApplyTextBoxSpeceficProperties(ComponentInfo information, TextBox item)
        {
            ApplyCommonProperties(information, item);

            try
            {
                if (!String.IsNullOrEmpty(information.ComponentType.BorderStyle))
                    item.BorderStyle = (BorderStyle)Enum.Parse(typeof(BorderStyle), information.ComponentType.BorderStyle);
            }
            catch { }

            try
            {
                if (!String.IsNullOrEmpty(information.ComponentType.TextAlign))
                    item.TextAlign = (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), information.ComponentType.TextAlign);
            }
            catch { }
        }

        /// <summary>
        /// The configured items become the drop-down choices. OnBtnOKClick reads back whichever one
        /// is selected.
        /// </summary>
        void ApplyComboBoxSpeceficProperties(ComponentInfo information, ComboBox item)
        {
            ApplyCommonProperties(information, item);
            item.Items.AddRange(information.Items.ToArray());
        }

        void ApplyDateTimePickerSpeceficProperties(ComponentInfo information, DateTimePicker item)
        {
            ApplyCommonProperties(information, item);
        }

        /// <summary>
        /// FlexCellGrid entries are shown as a RichTextBox, and OnBtnOKClick copies its plain Text
        /// into the summary.
        /// </summary>
        void ApplyFlexCellGridSpeceficProperties(ComponentInfo information, RichTextBox item)
        {
            ApplyCommonProperties(information, item);
        }

        /// <summary>
        /// ImagePath is loaded from disk with Image.FromFile. A missing or unreadable file leaves
        /// the box empty, and OnBtnOKClick then inserts no image for it.
        /// </summary>
        void ApplyPictureFrameSpeceficProperties(ComponentInfo information, PictureBox item)
        {
            ApplyCommonProperties(information, item);

            try
            {
                if (!String.IsNullOrEmpty(information.ComponentType.BorderStyle))
                    item.BorderStyle = (BorderStyle)Enum.Parse(typeof(BorderStyle), information.ComponentType.BorderStyle);
            }
            catch { }

            try
            {
                if (!String.IsNullOrEmpty(information.ComponentType.ImageSizeMode))
                    item.SizeMode = (PictureBoxSizeMode)Enum.Parse(typeof(PictureBoxSizeMode), information.ComponentType.ImageSizeMode);
            }
            catch { }

            try
            {
                if (!String.IsNullOrEmpty(information.ComponentType.ImagePath))
                    item.Image = Image.FromFile(information.ComponentType.ImagePath);
            }
            catch { }
        }

        void ApplyCheckBoxSpeceficProperties(ComponentInfo information, CheckBox item)
        {
            ApplyCommonProperties(information, item);
        }

        /// <summary>
        /// Attaches the summary handler to the button. No other code shown here attaches it, so
        /// without a Button entry in the configuration the form has no way to produce a summary.
        /// </summary>
        void ApplyButtonSpeceficProperties(ComponentInfo information, Button item)
        {
            ApplyCommonProperties(information, item);
            item.Click += OnBtnOKClick;
        }

        /// <summary>
        /// Creates one control per entry, in list order, inside a suspended layout. A type string
        /// not listed here creates nothing. OnBtnOKClick's switch likewise ignores such entries and
        /// advances no counter for them, so the index matching still holds.
        /// </summary>
        void ResizeGUI()
        {
            this.SuspendLayout();

            foreach (ComponentInfo item in Components)
            {
                switch (item.ComponentType.type)
                {
                    case "MsoForms.Label":
                        Label lbl = new Label();
                        ApplyLabelSpeceficProperties(item, lbl);
                        labels.Add(lbl);
                        Controls.Add(lbl);
                        break;
                    case "MsoForms.TextBox":
                        TextBox txt = new TextBox();
                        ApplyTextBoxSpeceficProperties(item, txt);
                        textBoxes.Add(txt);
                        Controls.Add(txt);
                        break;
                    case "MsoForms.ComboBox":
                        ComboBox cmb = new ComboBox();
                        ApplyComboBoxSpeceficProperties(item, cmb);
                        comboBoxes.Add(cmb);
                        Controls.Add(cmb);
                        break;
                    case "MsoForms.DateTimePicker":
                        DateTimePicker dtp = new DateTimePicker();
                        ApplyDateTimePickerSpeceficProperties(item, dtp);
                        datePickers.Add(dtp);
                        Controls.Add(dtp);
                        break;
                    case "MsoForms.FlexCellGrid":
                        RichTextBox flx = new RichTextBox();
                        ApplyFlexCellGridSpeceficProperties(item, flx);
                        gridBoxes.Add(flx);
                        Controls.Add(flx);
                        break;
                    case "MsoForms.PictureFrame":
                        PictureBox pic = new PictureBox();
                        ApplyPictureFrameSpeceficProperties(item, pic);
                        pictureBoxes.Add(pic);
                        Controls.Add(pic);
                        break;
                    case "MsoForms.Button":
                        // btnOK is replaced on each Button entry, so with several entries the
                        // field holds only the last one. Each button is still added to the form
                        // and wired to the handler.
                        btnOK = new Button();
                        ApplyButtonSpeceficProperties(item, btnOK);
                        Controls.Add(btnOK);
                        break;
                    case "MsoForms.CheckBox":
                        CheckBox ckb = new CheckBox();
                        ApplyCheckBoxSpeceficProperties(item, ckb);
                        // The on-screen checkbox shows no text. The entry's Text stays in
                        // Components as the "checked/unchecked" words that OnBtnOKClick uses.
                        ckb.Text = "";
                        checkBoxes.Add(ckb);
                        Controls.Add(ckb);
                        break;
                }
            }

            // Height is capped at three quarters of the primary screen's working area (for
            // example, 1040 pixels gives 780), and width is capped at the current width. With
            // GrowAndShrink the form fits its controls, and AutoScroll adds scroll bars beyond the
            // cap.
            MaximumSize = new
                Size(Width, (Screen.PrimaryScreen.WorkingArea.Height * 3 / 4));
            Padding = new Padding(30);
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Update();
            this.AutoScroll = true;

            this.ResumeLayout(false);
            Update();
        }

        /// <summary>
        /// Returns false at the first text box named TXTORDERID (in any case) whose text is empty
        /// or only whitespace, after telling the user. No other field is checked.
        /// </summary>
        bool checkValidations()
        {
            foreach (TextBox item in textBoxes)
            {
                if (item.Name.ToUpper().Equals("TXTORDERID") && String.IsNullOrWhiteSpace(item.Text))
                {
                    MessageBox.Show(UtilityResources.Message_OrderIDIsACumpolsoryField,
                        this.Text, MessageBoxButtons.OK);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when a and b differ by no more than the absolute value of c. For example, a=100,
        /// b=115, c=19 gives 15 ≤ 19, which is true. OnBtnOKClick uses it to decide whether a
        /// control sits on the same visual row as the previous one.
        /// </summary>
        bool CheckSimilarity(int a, int b, int c = 10)
        {
            return (Math.Abs(a - b) <= Math.Abs(c)) ? true : false;
        }

        void OnBtnOKClick(object sender, EventArgs e)
        {
            // A missing order ID leaves the form open and builds no summary.
            if (!checkValidations()) return;
            string strText = "";

            // Y of the previous control written. Because it starts at 0, a first control at Y 19
            // or less counts as the same row and gets no leading newline.
            int Above = 0;
            // Row tolerance in pixels. Picture frames are compared with 20 more than this.
            int ControlAbove = 19;
            int result;

            // One counter per kind. Each is incremented after its control is used, mirroring the
            // order in which ResizeGUI filled the lists.
            int lbl = 0;
            int txt = 0;
            int cmb = 0;
            int dtp = 0;
            int flx = 0;
            int pic = 0;
            int chk = 0;

            // A fresh box on each click means a repeated click starts a new summary instead of
            // appending to the old one.
            rtfMessage = new RichTextBox();
            rtfMessage.Font = new Font(FontFamily.GenericMonospace.Name, 8.0f);

            // Create Temporary Result 
            foreach (ComponentInfo item in Components)
            {
                switch (item.ComponentType.type)
                {
                    case "MsoForms.Label":

                        int fontSize = 8;
                        // A numeric DesiredRTFFontSize changes the font of the whole summary box,
                        // not just this label, so the last such label processed wins.
                        if (!String.IsNullOrEmpty(item.ComponentType.DesiredRTFFontSize)
                            && Int32.TryParse(item.ComponentType.DesiredRTFFontSize, out fontSize))
                        {
                            rtfMessage.Font = new Font(FontFamily.GenericMonospace.Name, (float)fontSize);
                        }

                        // Picks the separator. The same row with no span gives two tabs, and the
                        // same row with a span gives nothing because the padding does the spacing.
                        // A different row gives a newline. For example, Above 40 and a label at Y
                        // 52 differ by 12, so they are on the same row.
                        rtfMessage.AppendText((CheckSimilarity(Above, labels[lbl].Location.Y, ControlAbove) ?
                            String.IsNullOrEmpty(item.ComponentType.DesiredCharacterSpan) ?
                            "\t\t" : "" : Environment.NewLine));

                        // A positive span right-aligns with PadLeft and a negative one left-aligns
                        // with PadRight. "Order ID:" (9 characters) with -12 gets three trailing
                        // spaces, and with 12 gets three leading spaces. Text longer than the span
                        // is not cut.
                        if (Int32.TryParse(item.ComponentType.DesiredCharacterSpan, out result))
                            strText = (result < 0) ?
                                item.Text.PadRight(-result) :
                                item.Text.PadLeft(result);
                        else
                            strText = item.Text;

                        Above = labels[lbl].Location.Y;

                        rtfMessage.AppendText(strText);

                        lbl++;
                        break;
                    case "MsoForms.TextBox":
                        // Copies the typed value into the in-memory entry. It is not written to
                        // the configuration file here.
                        item.Text = textBoxes[txt].Text;

                        rtfMessage.AppendText((CheckSimilarity(Above, textBoxes[txt].Location.Y, ControlAbove) ?
                            String.IsNullOrEmpty(item.ComponentType.DesiredCharacterSpan) ?
                            "\t\t" : "" : Environment.NewLine));

                        if (Int32.TryParse(item.ComponentType.DesiredCharacterSpan, out result))
                            strText = (result < 0) ?
                                item.Text.PadRight(-result) :
                                item.Text.PadLeft(result);
                        else
                            strText = item.Text;

                        Above = textBoxes[txt].Location.Y;

                        rtfMessage.AppendText(strText);
                        txt++;
                        break;
                    case "MsoForms.ComboBox":

                        rtfMessage.AppendText((CheckSimilarity(Above, comboBoxes[cmb].Location.Y, ControlAbove) ?
                            String.IsNullOrEmpty(item.ComponentType.DesiredCharacterSpan) ?
                            "\t\t" : "" : Environment.NewLine));

                        // With no selection (SelectedIndex -1), the result is a blank string of
                        // the span width. Otherwise the selected item's text is padded the same
                        // way as a label.
                        if (Int32.TryParse(item.ComponentType.DesiredCharacterSpan, out result))
                            strText = (result < 0) ?
                                (comboBoxes[cmb].SelectedIndex==-1)?
                                "".PadRight(-result):
                                (comboBoxes[cmb].Items[comboBoxes[cmb].SelectedIndex]).ToString().PadRight(-result) :
                                
                                (comboBoxes[cmb].SelectedIndex==-1)?
                                "".PadLeft(result):
                                (comboBoxes[cmb].Items[comboBoxes[cmb].SelectedIndex]).ToString().PadLeft(result);

                        else
                            strText = (comboBoxes[cmb].SelectedIndex == -1) ?
                                "" :
                                (string)comboBoxes[cmb].Items[comboBoxes[cmb].SelectedIndex];

                        Above = comboBoxes[cmb].Location.Y;

                        rtfMessage.AppendText(strText);
                        cmb++;
                        break;
                    case "MsoForms.DateTimePicker":
                        rtfMessage.AppendText((CheckSimilarity(Above, datePickers[dtp].Location.Y, ControlAbove) ?
                            String.IsNullOrEmpty(item.ComponentType.DesiredCharacterSpan) ?
                            "\t\t" : "" : Environment.NewLine));

                        // ToShortDateString formats the date in the current culture, so the text
                        // width can vary between machines.
                        if (Int32.TryParse(item.ComponentType.DesiredCharacterSpan, out result))
                            strText = ((result >= 0) ?
                                (datePickers[dtp].Value.ToShortDateString().PadLeft(result)) :
                                (datePickers[dtp].Value.ToShortDateString().PadRight(-result))) ?? "";

                        else
                            strText = datePickers[dtp].Value.ToShortDateString() ?? "";

                        Above = datePickers[dtp].Location.Y;

                        rtfMessage.AppendText(strText);
                        dtp++;
                        break;
                    case "MsoForms.FlexCellGrid":
                        rtfMessage.AppendText((CheckSimilarity(Above, gridBoxes[flx].Location.Y, ControlAbove) ?
                            String.IsNullOrEmpty(item.ComponentType.DesiredCharacterSpan) ?
                            "\t\t" : "" : Environment.NewLine));

                        if (Int32.TryParse(item.ComponentType.DesiredCharacterSpan, out result))
                            strText = (result < 0) ?
                                gridBoxes[flx].Text.PadRight(-result) :
                                gridBoxes[flx].Text.PadLeft(result);
                        else
                            strText = gridBoxes[flx].Text;

                        Above = gridBoxes[flx].Location.Y;

                        rtfMessage.AppendText(strText);
                        flx++;
                        break;
                    case "MsoForms.PictureFrame":
                        rtfMessage.AppendText((CheckSimilarity(Above, pictureBoxes[pic].Location.Y, ControlAbove + 20) ?
                            String.IsNullOrEmpty(item.ComponentType.DesiredCharacterSpan) ?
                            "\t\t" : "" : Environment.NewLine));

                        // Only blank width is reserved here. The "{0,n}" format pads an empty
                        // string to as many spaces as the span's absolute value, so a span of 8 or
                        // -8 both give eight spaces.
                        if (Int32.TryParse(item.ComponentType.DesiredCharacterSpan, out result))
                            strText = String.Format("{0," + (-result) + "}", "");
                        else
                            strText = "";

                        Above = pictureBoxes[pic].Location.Y;

                        rtfMessage.AppendText(strText);

                        if (pictureBoxes[pic].Image != null)
                        {
                        // Scales the image to the picture box size. Pixels with alpha of 10 or
                        // less become opaque white, so near-transparent areas appear white in the
                        // summary.
                        var bmp = new Bitmap(pictureBoxes[pic].Image, pictureBoxes[pic].Size);
                        int Threshold = 10;

                        // this is used to set the pixel color value to white color
                        for (int y = 0; y < bmp.Height; y++)
                            for (int x = 0; x < bmp.Width; x++)
                            {
                                var p = bmp.GetPixel(x, y);
                                if (p.A <= Threshold)
                                    bmp.SetPixel(x, y, Color.White);
                            }
                        // Works through the clipboard: the clipboard's previous content is
                        // replaced by the bitmap, and Paste inserts it at the box's current
                        // selection.
                        Clipboard.SetImage(bmp);
                        rtfMessage.Paste();
                        }

                        pic++;
                        break;
                    case "MsoForms.CheckBox":
                        // The entry text is read as "checked/unchecked": "Yes/No" prints "Yes"
                        // when ticked and "No" otherwise. Text without a slash prints itself when
                        // ticked and nothing when not. With extra slashes, only the first two
                        // parts are used.
                        string[] flgChkText = new string[2];
                        if (item.Text.Contains('/'))
                            flgChkText = item.Text.Split('/');
                        else
                            flgChkText = new string[] { item.Text, "" };

                        rtfMessage.AppendText((CheckSimilarity(Above, checkBoxes[chk].Location.Y, ControlAbove) ?
                            String.IsNullOrEmpty(item.ComponentType.DesiredCharacterSpan) ?
                            "\t\t" : "" : Environment.NewLine));

                        if (Int32.TryParse(item.ComponentType.DesiredCharacterSpan, out result))
                            strText = (result < 0) ?
                                ((checkBoxes[chk].Checked) ? flgChkText[0] : flgChkText[1]).PadRight(-result) :
                                ((checkBoxes[chk].Checked) ? flgChkText[0] : flgChkText[1]).PadLeft(result);
                        else
                            strText = (checkBoxes[chk].Checked) ? flgChkText[0] : flgChkText[1];


                        Above = checkBoxes[chk].Location.Y;

                        rtfMessage.AppendText(strText);
                        chk++;
                        break;
                }
            }

            // Setting DialogResult closes a form shown with ShowDialog and reports OK to the
            // caller, which then reads rtfMessage.
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// Asks for an .htm path and writes the given string there, replacing any existing file. A
        /// null string skips the dialog entirely, and Cancel writes nothing.
        /// </summary>
        void SaveClipboardItem(string OrderSheetString)
        {
            using (SaveFileDialog lflgSaveFileDialog = new SaveFileDialog())
            {
                // Set Properties of Dialog Window
                string flgOrderFilter = "OrderSheet Reqest (.htm)|*.htm";
                lflgSaveFileDialog.Filter = flgOrderFilter;
                // AddExtension appends .htm when the user types a name without an extension.
                lflgSaveFileDialog.AddExtension = true;
                lflgSaveFileDialog.CheckPathExists = true;
                lflgSaveFileDialog.ShowHelp = true;

                // If user has not clicked on Cancel, write the file to the specified location
                if (OrderSheetString != null &&
                    lflgSaveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    File.WriteAllText(lflgSaveFileDialog.FileName, OrderSheetString);
                    MessageBox.Show("File Saved as : " + lflgSaveFileDialog.FileName, "QuaviRio Concentral Solutions",
                        MessageBoxButtons.OK, MessageBoxIcon.None,
                        MessageBoxDefaultButton.Button1, TaskModal);
                }
            }
        }

        #endregion Class Specific Items - Component Detection

        /// <summary>
        /// Disposes the designer container when disposing, then lets the base form release its own
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Applies the form-level resources stored under "$this" before the designer settings
        /// below, within a suspended layout.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Form_OrderSummary));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "Form_OrderSummary";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
    }
}
