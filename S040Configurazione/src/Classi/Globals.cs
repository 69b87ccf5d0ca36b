/*
 * Static helpers for a WPF configuration tool. They cover XML persistence of the plant model
 * (Impianto) and the serial-port settings, and a language setting kept in Config.xml under the
 * common application-data folder. They also compute and check frame checksums for strings that
 * start with "$" or "(", and build combo-box and tree-view items from board (Scheda) data and
 * localized resources. State is shared through static fields: Impianto must be assigned before
 * GetUnitsForFormula, ReadConfig and WriteConfig exchange Lingua with Config.xml, and EnableCrc
 * decides whether CheckCRC enforces checksums. ReadConfig creates Config.xml when it is missing,
 * so it should run before the parameterless WriteConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Data;
using System.Drawing.Imaging;
using System.Drawing;
using System.IO;
using S040Configurazione.toolbargraphics;
using Microsoft.Win32;
using System.Reflection;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;


namespace S040Configurazione.Classi
{
    /// <summary>
    /// Every member is static and no instance state is declared, so the fields below act as
    /// process-wide values shared by all callers.
    /// </summary>
    class Globals
    {
        public static string CampoObbligatorio = "Campo obbligatorio";
        public static string CampoObbligatorioNum = "Campo numerico obbligatorio";
        /// <summary>
        /// Culture name in use. ReadConfig overwrites it from Config.xml and falls back to "it-IT"
        /// when the stored value is empty; WriteConfig stores it back into the file.
        /// </summary>
        public static string Lingua = "it-IT";
        public static int MLeft = 20, MRight = 20, MTop = 60, MTopTab = 80, MBottom = 70;
        /// <summary>
        /// When false, CheckCRC still removes the checksum characters from the frame but reports
        /// success whatever their value.
        /// </summary>
        public static bool EnableCrc = true;

        public const int MaxBilanceModbus = 32;

        /// <summary>
        /// Plant currently being edited. GetUnitsForFormula enumerates its Schede, so it must be
        /// non-null before that call.
        /// </summary>
        public static Impianto Impianto;

        //Funzione di serializzazione su file xml
        public static bool SerializeToXml(Impianto impianto)
        {
            // The file at impianto.PercorsoFile is created or overwritten. Any failure, such as a
            // null plant or path or an I/O error, is reported only as false, with no detail kept.
            try
            {
                // XmlSerializer needs Impianto, and every type it reaches, to have a public
                // parameterless constructor and public read/write members.
                XmlSerializer mySerializer = new XmlSerializer(typeof(Impianto));
                // To write the file 
                using (TextWriter WriteFileStream = new StreamWriter(impianto.PercorsoFile))
                    mySerializer.Serialize(WriteFileStream, impianto);
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        //funzione di deserializzazione dal file xml
        public static Impianto DeserializeFromXml(string nomeFile)
        {
            // Unlike the Impianto writer, which returns false, this reader lets every failure
            // (missing file, malformed XML, wrong root element) reach the caller as an exception.
            try
            {
                XmlSerializer mySerializer = new XmlSerializer(typeof(Impianto));

                Impianto i;
                // The using block closes the reader before the result is returned, so the file is
                // not left locked.
                using (TextReader ReadFileStream = new StreamReader(nomeFile))
                    i = (Impianto)mySerializer.Deserialize(ReadFileStream);

                return i;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //path del file di configurazione
        public static string ApplicationName = "DF48-SWP";
        /// <summary>
        /// Each read rebuilds the path under the common application-data folder and creates the
        /// directory if it is absent, so callers can write files into it at once. Errors from
        /// CreateDirectory, such as denied access, propagate out of the getter.
        /// </summary>
        public static string ConfigDirectory
        {
            get
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\" + ApplicationName;
                if (!Directory.Exists(path))
                { 
                    Directory.CreateDirectory(path);
                }
                
                return path;
            }
        }
        //Funzione di serializzazione su file xml
        public static void SerializeToXml(MySerialPort mySp)
        {
            // Serial-port settings always go to spConfig.xml inside ConfigDirectory, replacing any
            // earlier file; failures propagate to the caller.
            try
            {
                XmlSerializer mySerializer = new XmlSerializer(typeof(MySerialPort));
                // To write the file 
                using (TextWriter WriteFileStream = new StreamWriter(ConfigDirectory+ "\\spConfig.xml"))
                    mySerializer.Serialize(WriteFileStream, mySp);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //funzione di deserializzazione dal file xml
        public static MySerialPort DeserializeFromXml()
        {
            try
            {
                XmlSerializer mySerializer = new XmlSerializer(typeof(MySerialPort));
                // When spConfig.xml does not exist, this freshly constructed object is returned,
                // so a first run yields default port settings instead of an error.
                MySerialPort mp = new MySerialPort();
                if (File.Exists(ConfigDirectory + "\\spConfig.xml"))
                {
                    using (TextReader ReadFileStream = new StreamReader(ConfigDirectory + "\\spConfig.xml"))
                        mp = (MySerialPort)mySerializer.Deserialize(ReadFileStream);
                }
                return mp;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Shows the validation state of a text box. The brush keys are looked up from uc upward; a
        /// missing key yields null, which clears the border brush. Passing valid=true also removes
        /// a tooltip left by an earlier failed check.
        /// </summary>
        public static void SetTextBoxProperties(TextBox ctrl, bool valid, string tip, UserControl uc)
        {
            if (valid)
            {
                ctrl.BorderBrush = (System.Windows.Media.Brush)uc.TryFindResource("DefaultBorderBrush");
                ctrl.ToolTip = null;
            }
            else
            {
                ctrl.BorderBrush = (System.Windows.Media.Brush)uc.TryFindResource("FaultyBorderBrush");
                ctrl.ToolTip = tip;
            }
        }

        //Trasformo un enum TipoAllarme in un char
        public static char TipoAllarmeToChar(TipoAllarme tAllarme)
        {
            // Maps each alarm type to the character used for it in the exchanged text; NA and any
            // unlisted value both become '\0'. CharToTipoAllarme reverses this for the same five
            // characters.
            switch (tAllarme)
            {
                case TipoAllarme.NA:
                    return '\0';
                case TipoAllarme.Allarme:
                    return '@';
                case TipoAllarme.Preallarme:
                    return 'P';
                case TipoAllarme.AllarmeTecnologico:
                    return '`';
                case TipoAllarme.Guasto:
                    return 'p';
                default:
                    return '\0';
            }
        }

        //Trasformo un char in un enum TipoAllarme
        public static TipoAllarme CharToTipoAllarme(char tAllarme)
        {
            // Any character not listed maps to NA, so an unexpected character is read as "no alarm
            // type" rather than raising an error.
            switch (tAllarme)
            {
                case '\0':
                    return TipoAllarme.NA;
                case '@':
                    return TipoAllarme.Allarme;
                case 'P':
                    return TipoAllarme.Preallarme;
                case '`':
                    return TipoAllarme.AllarmeTecnologico;
                case 'p':
                    return TipoAllarme.Guasto;
                default:
                    return TipoAllarme.NA;
            }
        }

        //Trasformo un enum TipoOperatore in un char
        public static char TipoOperatoreToChar(TipoOperatore tOperatore)
        {
            // AND and NA both map to character 16, and OR maps to character 0. Since
            // CharToTipoOperatore turns 16 back into AND, a NA written here is read back as AND.
            switch (tOperatore)
            {
                case TipoOperatore.NA:
                    return (char)(16);
                case TipoOperatore.AND:
                    return (char)(16);
                case TipoOperatore.OR:
                    return (char)(0);
                default:
                    return (char)(16);
            }
        }

        //Trasformo un char in un enum TipoOperatore
        public static TipoOperatore CharToTipoOperatore(char tOperatore)
        {
            // '\x10' is the same character 16 produced by TipoOperatoreToChar; every other
            // character except '\0' gives NA.
            switch (tOperatore)
            {
                case '\0':
                    return TipoOperatore.OR;
                case '\x10':
                    return TipoOperatore.AND;
                default:
                    return TipoOperatore.NA;
            }
        }

        //Ottiene il CRC del parametro contenuto passato in input
        public static string GetCRC(string contenuto)
        {
            // The checksum depends on the frame type chosen by the first character: a
            // one-character sum for "$" frames, a two-character sum for "(" frames, and an empty
            // string for anything else.
            string sCRC = string.Empty;
            char[] cFrame = contenuto.ToCharArray();
            int stringaBit = 0x00;
            char u8CalCrc, u8ReminderCrc = (char)stringaBit;

            u8CalCrc = (char)stringaBit;
            // "$" frames XOR the four characters after the '$' (indices 1 to 4). A "$" string
            // shorter than five characters matches neither branch and yields an empty checksum.
            if ((contenuto.StartsWith("$"))&&(contenuto.Length>=5))
            {
                for (int i = 1; i < 5; i++)
                {
                    u8CalCrc ^= cFrame[i];
                }

                // The high nibble is folded into the low one and offset by '0'. For "$ABCD":
                // 0x41^0x42^0x43^0x44 = 0x04, high nibble 0, so the checksum is "4". Nibbles 10 to
                // 15 give ':' through '?', not hex letters.
                u8ReminderCrc = (char)((u8CalCrc & 0xF0) >> 4);
                u8ReminderCrc = (char)((u8CalCrc ^ u8ReminderCrc) & 0x0F);
                u8ReminderCrc += (char)48;

                sCRC = sCRC + u8ReminderCrc;
            }
            else if (contenuto.StartsWith("("))
            {
                // "(" frames XOR every character after '(' up to, but not including, the last ')'.
                // With no ')', LastIndexOf returns -1, the loop never runs and the result is "00".
                int posEndCont = contenuto.LastIndexOf(')');
                for (int i = 1; i < posEndCont; i++)
                {
                    u8CalCrc ^= cFrame[i];
                }

                u8ReminderCrc = (char)((u8CalCrc & 0xF0) >> 4);
                u8ReminderCrc += (char)48;

                u8CalCrc = (char)(u8CalCrc & 0x0F);
                u8CalCrc += (char)48;

                // The low-nibble character comes first, then the high-nibble one. For "(AB)":
                // 0x41^0x42 = 0x03, giving '3' then '0', so the checksum is "30".
                sCRC = sCRC + u8CalCrc + u8ReminderCrc;
            }

            return sCRC;
        }

        //Verifica il CRC del parametro passato in input e lo ripulisce
        public static bool CheckCRC(ref string s, int lunghezza)
        {
            // lunghezza is the payload length including the leading '$' or '('; the checksum
            // characters must follow the payload immediately. On return, s holds the payload
            // without them.
            try
            {
                string stringaValori = string.Empty;
                string stringaCRC;
                string tempCRC;

                if (s.StartsWith("$"))
                {
                    // Example: s = "$ABCD4" and lunghezza = 5 give stringaCRC = "4" and s =
                    // "$ABCD"; GetCRC("$ABCD") is "4", so the check passes.
                    stringaCRC = s.Substring(lunghezza, 1);
                    // s is passed by ref, so the caller sees the stripped string even when the
                    // comparison later fails.
                    s = s.Remove(lunghezza, 1);

                    stringaValori = s.Substring(0, lunghezza);
                    tempCRC = GetCRC(stringaValori);
                    // The checksum is computed before this test but ignored when checking is
                    // disabled.
                    if (EnableCrc == false)
                        return true;
                    if (stringaCRC != tempCRC)
                        return false;
                    return true;
                }
                else if (s.StartsWith("("))
                {
                    int indMaxString = lunghezza;
                    // "(" frames carry two checksum characters, so two are cut out at the same
                    // offset.
                    stringaCRC = s.Substring(indMaxString, 2);
                    s = s.Remove(indMaxString, 2);

                    // Example: s = "(AB)30" and lunghezza = 4 give stringaCRC = "30" and payload
                    // "(AB)", whose checksum is "30". The payload must contain its closing ')' for
                    // GetCRC to cover the right characters.
                    stringaValori = s.Substring(0, lunghezza);
                    tempCRC = GetCRC(stringaValori);
                    if (EnableCrc == false)
                        return true;
                    if (stringaCRC != tempCRC)
                        return false;
                    return true;
                }
            }
            catch (Exception)
            {
                // A null s, or a string too short to hold lunghezza characters plus the checksum,
                // ends here with false. If the first Substring fails, s is left unchanged.
                return false;
            }
            // A frame starting with neither '$' nor '(' fails the check, and s is left untouched.
            return false;
        }

        //Selezione combo drop-down in base al tag del ComboBoxItem
        public static void SelComboValue(ComboBox cmb, int value)
        {
            // Every item must be a ComboBoxItem whose Tag is a boxed int, or the casts throw. The
            // first matching item is selected; with no match the current selection is kept.
            foreach (ComboBoxItem cbi in cmb.Items)
            {
                if ((int)cbi.Tag == value)
                {
                    cmb.SelectedItem = cbi;
                    break;
                }
            }
        }

        //Selezione combo drop-down in base al tag del ComboBoxItem
        public static void SelComboValue(ComboBox cmb, string value)
        {
            // Compares Tag.ToString(), so it also matches int tags by their text ("3" selects Tag
            // 3) and suits string tags such as the board names from GetUnitsForFormula. A null Tag
            // throws.
            foreach (ComboBoxItem cbi in cmb.Items)
            {
                if (cbi.Tag.ToString() == value)
                {
                    cmb.SelectedItem = cbi;
                    break;
                }
            }
        }

        /// <summary>
        /// Searches the visual tree to find the first child object that is of the specified type.
        /// </summary>
        /// <typeparam name="T">The type of object to search for.</typeparam>
        /// <param name="parent">The parent object from which to start the search.</param>
        /// <returns>The first child object that is of type T, if any; otherwise null.</returns>
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            // Stays null when parent has no children or no descendant is a T.
            T result = default(T);
            int count = VisualTreeHelper.GetChildrenCount(parent);
            // Depth-first: each child is tested, then its whole subtree, before the next sibling,
            // so a match deep in an earlier branch wins over a direct child that comes later.
            for (int i = 0; i < count; i++)
            {
                // GetChild returns a DependencyObject; a child that is not a Visual, such as 3D
                // content, makes this cast throw.
                Visual child = (Visual)VisualTreeHelper.GetChild(parent, i);
                result = child as T;
                if (result == null)
                    result = GetVisualChild<T>(child);
                if (result != null)
                    break;
            }
            return result;
        }

        /// <summary>
        /// This method returns the cell of the DataGrid, given its row and column position
        /// </summary>
        public static DataGridCell GetCell(DataGrid grid, DataGridRow row, int column)
        {
            // A null row gives a null cell.
            if (row != null)
            {
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(row);

                // The presenter is missing while the row's cells have not been generated.
                // Scrolling the row and column into view gives the grid a chance to realize them
                // before the second lookup.
                if (presenter == null)
                {
                    grid.ScrollIntoView(row, grid.Columns[column]);
                    presenter = GetVisualChild<DataGridCellsPresenter>(row);
                }

                // The cells presenter holds one container per column, so the column index selects
                // the cell. ContainerFromIndex returns null for a cell that has not been
                // generated.
                return (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
            }
            return null;
        }

        public static void ReadConfig()
        {
            DataSet dataSet = new DataSet();
            string f = ConfigDirectory + "\\Config.xml";
            // Any failure here (unreadable file, missing table or row) is swallowed, and Lingua
            // keeps the value it had before the call.
            try
            {
                // On first run, a one-row "configuration" table with a "lingua" column is built in
                // memory and written out, so the ReadXml below always has a file to read.
                if (!File.Exists(f))
                {
                    dataSet.Tables.Add("configuration");
                    dataSet.Tables["configuration"].Columns.Add("lingua");
                    DataRow dr = dataSet.Tables["configuration"].NewRow();
                    dr["lingua"] = Lingua;
                    dataSet.Tables["configuration"].Rows.Add(dr);
                    // Lingua is set before WriteConfig, which copies Lingua into the row, so a
                    // newly created file always stores "it-IT", whatever Lingua held before.
                    Lingua = "it-IT";
                    WriteConfig(dataSet);
                }
                // On first run, the file's rows are merged into the table that already holds the
                // in-memory row; Rows[0] is then that row, which carries the same value.
                dataSet.ReadXml(f);
                DataRow row = dataSet.Tables["configuration"].Rows[0];
                Lingua = row["lingua"].ToString();

                // An empty stored language falls back to "it-IT".
                if (Lingua.Length <= 0)
                {
                    Lingua = "it-IT";
                }
            }
            catch (Exception ex)
            {
            }
            dataSet = null;
        }

        /// <summary>
        /// Reads the existing Config.xml and updates it. If the file does not exist yet, ReadXml
        /// throws, the error is swallowed and nothing is saved, so ReadConfig must have run first.
        /// </summary>
        public static void WriteConfig()
        {
            WriteConfig(null);
        }

        /// <summary>
        /// A non-null dataSet is used and modified directly instead of being reloaded from disk.
        /// </summary>
        public static void WriteConfig(DataSet dataSet)
        {
            DataSet dSet = new DataSet();
            string f = ConfigDirectory + "\\Config.xml";
            try
            {
                if (dataSet == null)
                {
                    dSet.ReadXml(f);
                }
                else
                    dSet = dataSet;

                // Requires a "configuration" table with at least one row and a "lingua" column;
                // only the first row is updated before the whole set is written back.
                DataRow row = dSet.Tables["configuration"].Rows[0];
                row["lingua"] = Lingua;

                dSet.WriteXml(f);
            }
            catch (Exception ex)
            {
            }
            finally
            {
                dSet = null;
            }
        }

        /// <summary>
        /// Re-encodes the named resource bitmap into the requested format. An unknown name makes
        /// GetObject return null, so Save throws; a resource that is not a Bitmap fails the cast.
        /// Both cases show a message box and return null.
        /// </summary>
        public static byte[] GetResourceImageByte(string name, ImageFormat format)
        {
            try
            {
                if (string.IsNullOrEmpty(name))
                    return null;
                object obj = Resource.ResourceManager.GetObject(name);
                MemoryStream memoryStream = new MemoryStream();
                ((Bitmap)obj).Save(memoryStream, format);
                return memoryStream.ToArray();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("GetResourceImageByte :" + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Image.FromStream needs its stream to stay open for the image's lifetime, and this stream
        /// is not disposed here.
        /// </summary>
        public static System.Drawing.Image GetResourceImage(string name, ImageFormat format)
        {
            try
            {
                if (string.IsNullOrEmpty(name))
                    return null;
                object obj = Resource.ResourceManager.GetObject(name);
                MemoryStream memoryStream = new MemoryStream();
                ((Bitmap)obj).Save(memoryStream, format);
                return System.Drawing.Image.FromStream(memoryStream);
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("GetResourceImage :" + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// The bitmap is encoded as PNG into memory and then decoded by WPF into an ImageSource
        /// usable by Image controls.
        /// </summary>
        public static ImageSource GetResourceImageSource(string name)
        {
            try
            {
                if (string.IsNullOrEmpty(name))
                    return null;
                object obj = Resource.ResourceManager.GetObject(name);
                MemoryStream ms = new MemoryStream();
                ((Bitmap)obj).Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // Save leaves the stream positioned at its end; without the rewind the decoder
                // would find no data.
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                image.StreamSource = ms;
                image.EndInit();
                return image;
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("GetResourceImageSource :" + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// The returned GIF stream is left positioned at its end after Save, so the caller must
        /// seek to 0 before reading and is responsible for disposing it.
        /// </summary>
        public static Stream GetResourceImageStream(string name)
        {
            try
            {
                if (string.IsNullOrEmpty(name))
                    return null;
                object obj = Resource.ResourceManager.GetObject(name);
                MemoryStream stream = new MemoryStream();
                ((Bitmap)obj).Save(stream, System.Drawing.Imaging.ImageFormat.Gif);
                return stream;
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("GetResourceImageStream :" + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Builds a tree node whose header is a StackPanel holding an optional icon and an indented
        /// text. Any failure shows a message box and returns null.
        /// </summary>
        public static TreeViewItem CreateTreeViewItem(string header, string iconName, string nome, int dimIcon, string tipo)
        {
            try
            {
                TreeViewItem nodo = new TreeViewItem();
                StackPanel spPanel = new StackPanel();
                // A null iconName gives a text-only header. An empty name still adds an Image, but
                // with a null Source, because GetResourceImageSource returns null for empty names.
                if (iconName != null)
                {
                    spPanel.Orientation = Orientation.Horizontal;
                    System.Windows.Controls.Image icona = new System.Windows.Controls.Image();
                    icona.Height = dimIcon;
                    icona.Source = Globals.GetResourceImageSource(iconName);
                    spPanel.Children.Add(icona);
                }
                // A null tipo throws here and ends in the catch. With tipo "Unit" and header "A1",
                // the text is "  Unit" on one line and "  A1" on the next.
                if (tipo.Length == 0)
                {
                    spPanel.Children.Add(new TextBlock(new Run("  " + header)));
                }
                else
                {
                    spPanel.Children.Add(new TextBlock(new Run("  " + tipo + "\r\n  " + header)));
                }
                nodo.Header = spPanel;
                // WPF accepts only valid element names (letters, digits and underscore, not
                // starting with a digit); any other nome throws, which the catch turns into a
                // message box and a null result.
                nodo.Name = nome;
                return nodo;
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("CreateTreeViewItem :" + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Items are labelled "CH 1" to "CH n" with the int channel number as Tag; a count of zero
        /// or less returns an empty list.
        /// </summary>
        public static List<ComboBoxItem> GetCanaliIngressoDispositivo(int canaliCount, FrameworkElement fe)
        {
            List<ComboBoxItem> cli = new List<ComboBoxItem>();
            ComboBoxItem item;

            for (int i = 1; i <= canaliCount; i++)
            {
                item = new ComboBoxItem();
                item.Content = "CH " + i;
                item.Tag = i;
                cli.Add(item);
            }

            return cli;
        }

        public static List<ComboBoxItem> GetCanaliIngressoDispositivo(FrameworkElement fe)
        {
            // Default device with four channels: "CH 1" to "CH 4".
            return GetCanaliIngressoDispositivo(4, fe);
        }

        //Fill acComboBoxCanaleFormula ComboBox
        public static List<ComboBoxItem> GetFormulae(TipoScheda tScheda, FrameworkElement fe)
        {
            // The list always starts with "NA" (Tag 0), followed by the board type's hard-wired
            // formulas numbered from 1: five for S441 and S442, eight for S443 and S453, three for
            // S444.
            List<ComboBoxItem> formule = new List<ComboBoxItem>();
            ComboBoxItem item;

            switch (tScheda)
            {
                case TipoScheda.S441:
                    item = new ComboBoxItem();
                    item.Content = "NA";
                    item.Tag = 0;
                    formule.Add(item);

                    for (int i = 1; i <= 5; i++)
                    {
                        item = new ComboBoxItem();
                        // FindResource throws when a key is missing. With i = 3 the content is "3
                        // - " followed by the text of resource FormCablata3.
                        item.Content = i + " - " + fe.FindResource("FormCablata" + i);
                        item.Tag = i;
                        formule.Add(item);
                    }
                    break;

                case TipoScheda.S442:
                    item = new ComboBoxItem();
                    item.Content = "NA";
                    item.Tag = 0;
                    formule.Add(item);

                    for (int i = 1; i <= 5; i++)
                    {
                        item = new ComboBoxItem();
                        item.Content = i + " - " + fe.FindResource("FormCablata" + i);
                        item.Tag = i;
                        formule.Add(item);
                    }
                    break;

                case TipoScheda.S443:
                    item = new ComboBoxItem();
                    item.Content = "NA";
                    item.Tag = 0;
                    formule.Add(item);

                    item = new ComboBoxItem();

                    for (int i = 1; i <= 8; i++)
                    {
                        item = new ComboBoxItem();
                        item.Content = i + " - " + fe.FindResource("FormCablata" + i);
                        item.Tag = i;
                        formule.Add(item);
                    }
                    break;

                case TipoScheda.S444:
                    item = new ComboBoxItem();
                    item.Content = "NA";
                    item.Tag = 0;
                    formule.Add(item);

                    for (int i = 1; i <= 3; i++)
                    {
                        item = new ComboBoxItem();
                        // S444 uses its own resource keys, FormCablata4441 to FormCablata4443.
                        item.Content = i + " - " + fe.FindResource("FormCablata444" + i);
                        item.Tag = i;
                        formule.Add(item);
                    }
                    break;

                case TipoScheda.S453:
                    item = new ComboBoxItem();
                    item.Content = "NA";
                    item.Tag = 0;
                    formule.Add(item);

                    item = new ComboBoxItem();

                    for (int i = 1; i <= 8; i++)
                    {
                        item = new ComboBoxItem();
                        item.Content = i + " - " + fe.FindResource("FormCablata" + i);
                        item.Tag = i;
                        formule.Add(item);
                    }
                    break;

                // NA, and any type without a case here such as S448 or S500, yields an empty list.
                case TipoScheda.NA:
                    break;
            }

            return formule;
        }

        /// <summary>
        /// Appends to and returns the same list it receives, so the caller's list is changed too.
        /// </summary>
        public static List<ComboBoxItem> GetComplexFormulae(Scheda s, List<ComboBoxItem> formule, FrameworkElement fe)
        {
            ComboBoxItem item;
            // "NA" is added only to an empty list, so a list already built by GetFormulae keeps
            // its single "NA" entry.
            if (formule.Count == 0)
            {
                item = new ComboBoxItem();
                item.Content = "NA";
                item.Tag = 0;
                formule.Add(item);
            }
            foreach (Formula fr in s.Formule)
            {
                item = new ComboBoxItem();
                item.Content = fr.Numero + " - " + fe.FindResource("FormulaComplessa");
                item.ToolTip = fr.sFormula;
                // The tag is the formula number and the tooltip shows the formula text, so
                // hard-wired and complex formulas share one tag space.
                item.Tag = fr.Numero;
                formule.Add(item);
            }

            return formule;
        }

        public static List<ComboBoxItem> GetTipoAllarmeForFormula(Scheda scheda, FrameworkElement fe)
        {
            List<ComboBoxItem> formula = new List<ComboBoxItem>();
            ComboBoxItem cbi = new ComboBoxItem();

            for (int i = 1; i <= 4; i++)
            {
                cbi = new ComboBoxItem();
                cbi.Content = fe.FindResource("TAllarme" + i).ToString();
                // Tags are the TipoAllarme values whose underlying numbers are 1 to 4, paired in
                // order with resources TAllarme1 to TAllarme4; TipoAllarmeToChar can convert such
                // a tag for output.
                cbi.Tag = (TipoAllarme)i;
                formula.Add(cbi);
            }
            return formula;
        }

        public static List<ComboBoxItem> GetUnitsForFormula(Scheda scheda)
        {
            ComboBoxItem cbi;
            List<ComboBoxItem> formula = new List<ComboBoxItem>();

            // Reads the shared plant, so Globals.Impianto must be set first. S443 and NA boards
            // are left out of the list.
            foreach (Scheda s in Globals.Impianto.Schede)
            {
                if (s.TScheda == TipoScheda.S441 ||
                    s.TScheda == TipoScheda.S442 ||
                    s.TScheda == TipoScheda.S448 ||
                    s.TScheda == TipoScheda.S444 ||
                    s.TScheda == TipoScheda.S500 || 
                    s.TScheda == TipoScheda.S453)
                {
                    cbi = new ComboBoxItem();
                    cbi.Content = s.NomeScheda;
                    // Content and Tag are both the board name, so the string overload of
                    // SelComboValue is the one that selects these items.
                    cbi.Tag = s.NomeScheda;
                    formula.Add(cbi);
                }
            }
            return formula;
        }

        public static List<ComboBoxItem> GetLines(Scheda scheda)
        {
            List<ComboBoxItem> linee = new List<ComboBoxItem>();
            ComboBoxItem item;
            try
            {
                switch (scheda.TScheda)
                {
                    case TipoScheda.S441:
                        // The cast assumes the runtime subclass matches TScheda. A mismatch or a
                        // null scheda throws, the catch swallows it, and the list built so far is
                        // returned.
                        SchedaS441 s441 = (SchedaS441)scheda;
                        foreach (LineaS441 l in s441.Linee)
                        {
                            item = new ComboBoxItem();
                            item.Content = l.NumLinea;
                            item.Tag = l.NumLinea;
                            linee.Add(item);
                        }
                        break;

                    case TipoScheda.S442:
                        SchedaS442 s442 = (SchedaS442)scheda;
                        foreach (LineaS442 l in s442.Linee)
                        {
                            item = new ComboBoxItem();
                            item.Content = l.NumLinea;
                            item.Tag = l.NumLinea;
                            linee.Add(item);
                        }
                        break;

                    // S444 always offers a single line numbered 1.
                    case TipoScheda.S444:
                        item = new ComboBoxItem();
                        item.Content = 1;
                        item.Tag = 1;
                        linee.Add(item);
                        break;

                    case TipoScheda.S448:
                        SchedaS448 s448 = (SchedaS448)scheda;
                        foreach (LineaS448 l in s448.Linee)
                        {
                            item = new ComboBoxItem();
                            item.Content = l.NumLinea;
                            item.Tag = l.NumLinea;
                            linee.Add(item);
                        }
                        break;

                    // For S500 the channels stand in for lines, using the channel numbers.
                    case TipoScheda.S500:
                        SchedaS500 s500 = (SchedaS500)scheda;
                        foreach (CanaleS500 c in s500.Canali)
                        {
                            item = new ComboBoxItem();
                            item.Content = c.NumCanale;
                            item.Tag = c.NumCanale;
                            linee.Add(item);
                        }
                        break;

                    case TipoScheda.NA:
                    case TipoScheda.S453:
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {            }
            return linee;
        }

        public static List<ComboBoxItem> GetZones(Scheda scheda, int numLinea, bool numeroInCombo)
        {
            List<ComboBoxItem> zone = new List<ComboBoxItem>();
            ComboBoxItem item;

            try
            {
                switch (scheda.TScheda)
                {
                    case TipoScheda.S441:
                        SchedaS441 s441 = (SchedaS441)scheda;
                        // numLinea is 1-based: numLinea = 2 reads Linee[1]. An out-of-range number
                        // throws, and the catch returns an empty list.
                        LineaS441 linea441 = s441.Linee[numLinea - 1];
                        foreach (ZonaDispositivo z in linea441.Zone)
                        {
                            item = new ComboBoxItem();
                            // numeroInCombo chooses whether the zone number or its title is shown;
                            // the tooltip is always the title and the Tag always the number.
                            if (numeroInCombo)
                            {
                                item.Content = z.NumZonaDispositivo;
                                item.ToolTip = z.sTitolazione;
                            }
                            else
                            {
                                item.Content = z.sTitolazione;
                                item.ToolTip = z.sTitolazione;
                            }
                            item.Tag = z.NumZonaDispositivo;
                            zone.Add(item);
                        }
                        break;

                    case TipoScheda.S442:
                        SchedaS442 s442 = (SchedaS442)scheda;
                        LineaS442 linea442 = s442.Linee[numLinea - 1];
                        foreach (Zona z in linea442.Zone)
                        {
                            item = new ComboBoxItem();
                            if (numeroInCombo)
                            {
                                item.Content = z.NumZona;
                                item.ToolTip = z.sTitolazione;
                            }
                            else
                            {
                                item.Content = z.sTitolazione;
                                item.ToolTip = z.sTitolazione;
                            }
                            item.Tag = z.NumZona;
                            zone.Add(item);
                        }
                        break;

                    // S444 has one fixed zone, 0.
                    case TipoScheda.S444:
                        item = new ComboBoxItem();
                        item.Content = 0;
                        item.Tag = 0;
                        zone.Add(item);
                        break;

                    // S448 returns a single zone numbered like the line: numLinea = 3 gives one
                    // item, 3.
                    case TipoScheda.S448:
                        item = new ComboBoxItem();
                        item.Content = numLinea;
                        item.Tag = numLinea;
                        zone.Add(item);
                        break;
                    case TipoScheda.S500:
                        item = new ComboBoxItem();
                        item.Content = numLinea;
                        item.Tag = numLinea;
                        zone.Add(item);
                        break;
                    case TipoScheda.NA:
                    case TipoScheda.S453:
                    default:
                        break;
                }
            }
            catch (Exception ex)
            { }
            // Exceptions are swallowed above, so a null scheda or a failed cast also ends here
            // with an empty list.
            return zone;
        }

        //Funzioni di utility
        public static List<ComboBoxItem> GetLines()
        {
            List<ComboBoxItem> linee = new List<ComboBoxItem>();
            ComboBoxItem item;
            // Generic line numbers 0 to 8, nine items.
            for (int i = 0; i <= 8; i++)
            {
                item = new ComboBoxItem();
                item.Content = i;
                item.Tag = i;
                linee.Add(item);
            }
            return linee;
        }

        //Ccarica la lista di tutti i numeri di zona
        public static List<ComboBoxItem> GetZones()
        {
            List<ComboBoxItem> zone = new List<ComboBoxItem>();
            ComboBoxItem item;
            // Generic zone numbers 0 to 99, one hundred items.
            for (int i = 0; i <= 99; i++)
            {
                item = new ComboBoxItem();
                item.Content = i;
                item.Tag = i;
                zone.Add(item);
            }
            return zone;
        }

        //evidenzia in modo automatico i nodi nell'albero che hanno diversi sotto nodi senza dover ciccare col mouse per ogni livello
        public static void SetSelectedItem(ref TreeView control, object item)
        {
            try
            {
                // ContainerFromItem searches only this TreeView's own generator, so it finds
                // top-level items only. For a nested or not yet generated item it returns null,
                // the Invoke below then throws, and the catch hides it.
                DependencyObject treeItem = control.ItemContainerGenerator.ContainerFromItem(item);

                // TreeViewItem.Select(bool) is not public, so reflection is used to reach it; a
                // null MethodInfo would also end in the silent catch.
                MethodInfo selectMethod =
                typeof(TreeViewItem).GetMethod("Select", BindingFlags.NonPublic | BindingFlags.Instance);

                selectMethod.Invoke(treeItem, new object[] { true });
            }
            catch
            { }
        }

        /*
         Metodo che mi serve per restituire true se il nodo corrente o uno dei suoi figli (ricorsivamente) è selezionato
         */
        public static bool ChildSelected(TreeViewItem ti)
        {
            // Every item must itself be a TreeViewItem; data-bound items make this loop throw
            // InvalidCastException.
            foreach (TreeViewItem i in ti.Items)
            {
                // Example: for root R with child C whose child L is selected, ChildSelected(R)
                // recurses R→C→L, L reports true, and the true propagates back up.
                if (ChildSelected(i)||ti.IsSelected)
                    return true;
            }
            return ti.IsSelected;
        }

        /*Metodo ricorsivo per trovare la catena di nodi impostata*/
        public static void GetNodesChain(TreeViewItem ti, ref List<TreeViewItem> catenaNodi)
        {
            // The walk stops at the first parent whose runtime type name is "TreeView" in any
            // letter case. Any other parent is cast to TreeViewItem, and a null Parent throws.
            if (ti.Parent.GetType().Name.ToLower() != "treeview")
            {
                // Inserting at the front makes the list run from the root down: for root R, child
                // C and leaf L, starting at L gives [R, C, L], placed ahead of any entries already
                // in catenaNodi.
                catenaNodi.Insert(0, ti);
                GetNodesChain((TreeViewItem)ti.Parent, ref catenaNodi);
            }
            else
                catenaNodi.Insert(0, ti);
            return;
        }

        /*
         inserisco in toMin il convertitore in min e in toSec i secondi residui
         es. fromSec=96 => toMin=1 e toSec=36
         */
        public static void GetMinSecFromSec(int fromSec, ref int toMin, ref int toSec)
        {
            // Integer division truncates toward zero, so -96 gives toMin = -1 and toSec = -36.
            toMin = fromSec / 60;
            toSec = fromSec % 60;
        }

        /*
         inserisco in toMin il convertitore in min e in toSec i secondi residui
         es. fromSec=96 e :MD => toMin=1 e toDecSec=3 toUniSec=6
         */
        public static void GetMinSecFromSec(int fromSec, ref int toMin, ref int toDecSec, ref int toUniSec)
        {
            // Splits the leftover seconds into tens and units: 125 gives toMin = 2, toDecSec = 0
            // and toUniSec = 5.
            toMin = fromSec / 60;
            toDecSec = (fromSec % 60) / 10;
            // For non-negative input this equals fromSec % 10.
            toUniSec = fromSec - (toMin * 60) - (toDecSec * 10);
        }

        /*
         Ottengo un dato in secondi da un dato in minuti e secondi
        */
        public static int GetSecFromMinSec(int fromMin, int fromSec)
        {
            // No normalization is applied: (1, 75) returns 135.
            return fromMin * 60 + fromSec;
        }

        // Compone la label con la tipologia della scheda
        public static void FillLabelType(TextBox lbl, TipoScheda tScheda, FrameworkElement fe)
        {
            // The text is cleared first, so an unlisted board type leaves an empty label.
            // FindResource throws if a Testo key is missing.
            lbl.Text = "";
            switch (tScheda)
            {
                case TipoScheda.S441:
                    lbl.Text = fe.FindResource("Testo441").ToString();
                    break;
                case TipoScheda.S442:
                    lbl.Text = fe.FindResource("Testo442").ToString();
                    break;
                case TipoScheda.S443:
                    lbl.Text = fe.FindResource("Testo443").ToString();
                    break;
                case TipoScheda.S444:
                    lbl.Text = fe.FindResource("Testo444").ToString();
                    break;
                case TipoScheda.S448:
                    lbl.Text = fe.FindResource("Testo448").ToString();
                    break;
                case TipoScheda.S500:
                    lbl.Text = fe.FindResource("Testo500").ToString();
                    break;
                case TipoScheda.S453:
                    lbl.Text = fe.FindResource("Testo453").ToString();
                    break;
                default:
                    lbl.Text = "";
                    break;
            }
        }

        //in caso di node non abilito il combo per la chiocciola, in caso contrario riempio con la lista
        public static void FillUnitsList(ComboBox combo, TipoScheda tScheda)
        {
            // Items are cleared on each call, so calling again replaces the list instead of adding
            // to it.
            combo.Items.Clear();
            char charTypeUnit;
            switch (tScheda)
            {
                case TipoScheda.NA:
                    // For NA the combo is disabled but is still filled, with the 'x' prefix.
                    combo.IsEnabled = false;
                    charTypeUnit = 'x';
                    break;

                case TipoScheda.S442:
                    combo.IsEnabled = true;
                    charTypeUnit = 'j';
                    break;

                case TipoScheda.S441:
                    combo.IsEnabled = true;
                    charTypeUnit = 'm';
                    break;
                case TipoScheda.S443:
                    combo.IsEnabled = true;
                    charTypeUnit = 'k';
                    break;

                case TipoScheda.S444:
                    combo.IsEnabled = true;
                    charTypeUnit = 'l';
                    break;
                case TipoScheda.S448:
                    combo.IsEnabled = true;
                    charTypeUnit = 'i';
                    break;

                case TipoScheda.S500:
                    combo.IsEnabled = true;
                    charTypeUnit = 'n';
                    break;

                case TipoScheda.S453:
                    combo.IsEnabled = true;
                    charTypeUnit = 'o';
                    break;
                default:
                    combo.IsEnabled = false;
                    charTypeUnit = 'x';
                    break;
            }

            char ii = 'a';
            for (int jj = 0; jj < 26; jj++)
            {
                // The char plus a string concatenates as text, so for S442 ('j') the 26 entries
                // are "jba", "jbb", …, "jbz".
                combo.Items.Add(charTypeUnit + 'b'.ToString() + ii);
                ii++;
            }
        }

        public static void Stampa(ref System.Windows.Forms.SaveFileDialog sfd, string nomeFile)
        {
            // Replaces the caller's dialog reference with a new, preconfigured PDF save dialog;
            // the dialog is not shown here, so the caller must still call ShowDialog.
            sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Title = "Save Report";
            sfd.Filter = "file pdf(*.pdf)|*.pdf";
            sfd.AddExtension = true;
            sfd.FileName = nomeFile;
        }
    }

    //Utilizzata per le combo
    public class Item
    {
        /// <summary>
        /// Text shown in a combo box for this entry.
        /// </summary>
        public string Name;
        /// <summary>
        /// Numeric value carried alongside the displayed name.
        /// </summary>
        public int Value;
        public Item(string name, int value) { Name = name; Value = value; }
        /// <summary>
        /// WPF shows a plain object's ToString() when no template is given, so the combo displays
        /// Name.
        /// </summary>
        public override string ToString() { return Name; }
    }
}
