/*
 * Shows the details of one device, taken from a fixed-layout text record, in a small window with
 * read-only fields. The constructor cuts the record into fields by character position before
 * InitializeComponent builds the controls. WindowBox_Load then copies those fields into the text
 * boxes. It uses GetDescrizioneTipo to turn the type character into three lines of text, and
 * ShowImage to pick a picture from the program resources for the same type. The type code is
 * carried as one character whose distance from '0' is the numeric code, so the same conversion
 * appears in both switch methods. OK only closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace Pannello
{
    public partial class WindowBox : Form
    {
        /// <summary>
        /// Three-digit number read from record positions 9 to 11, so it is 0–999 when those
        /// positions hold digits; no check is made, and other characters give arbitrary values.
        /// </summary>
        private int num;
        /// <summary>
        /// Single digit taken from record position 8; a non-digit character there yields whatever
        /// its distance from '0' is.
        /// </summary>
        private int linea;
        /// <summary>
        /// Exactly 21 characters from position 39, shown as is in txtTitolazione, with any padding
        /// kept.
        /// </summary>
        private string descrizione;
        /// <summary>
        /// Raw type character from position 12; it is kept as a char and turned into a number only
        /// inside ShowImage and GetDescrizioneTipo.
        /// </summary>
        private char tipo;
        /// <summary>
        /// Two characters from positions 13 and 14, kept as text and not converted to a number.
        /// </summary>
        private string zone;
        /// <summary>
        /// Status character from position 38; only the value '0' counts as the normal state in
        /// WindowBox_Load.
        /// </summary>
        private char stato;

        /// <summary>
        /// The record must be at least 60 characters long, because Substring(39, 21) reads up to
        /// index 59; a shorter string throws ArgumentOutOfRangeException, and a null string throws
        /// on ToCharArray, before the form is built.
        /// </summary>
        public WindowBox(string parameters)
        {
            // Indexing the char array reads the same characters as indexing the string itself.
            char[] caratteri = parameters.ToCharArray();
            
            // Builds the number from three digit characters by subtracting '0' from each and
            // weighting them 100, 10 and 1. For example, positions 9–11 holding "042" give 0*100 +
            // 4*10 + 2 = 42.
            num  = ((caratteri[9]  - '0') * 100) + ((caratteri[10] - '0') * 10) + ((caratteri[11] - '0'));
            // Only one character is read, so a line number of 10 or more cannot be expressed in
            // this field.
            linea = caratteri[8] - '0';
            // Position 39 comes right after the status character at 38, so the description fills
            // positions 39–59.
            descrizione = parameters.Substring(39, 21);
            // Position 12 sits between the number (9–11) and the zone (13–14), so the layout has
            // no gaps in that range.
            tipo = caratteri[12];
            zone = parameters.Substring(13, 2);
            // Read here but shown only as the "escluso" label. Positions 15–37 are not used by
            // this form.
            stato = caratteri[38];

            // The fields are all set before the controls exist; they are shown only when Load
            // fires, which happens after the constructor returns.
            InitializeComponent();
        }

        // invocato quando visualizzo il form
        private void WindowBox_Load(object sender, EventArgs e)
        {
            // The numeric fields go through ToString, so leading zeros from the record are lost;
            // for example, "042" is displayed as 42.
            txtLinea.Text = linea.ToString();
            txtNumero.Text = num.ToString();
            txtZona.Text = zone;
            txtTitolazione.Text = descrizione;

            // The three returned strings become three lines of the multi-line txtTipo box. Unknown
            // codes give three empty lines.
            txtTipo.Lines = GetDescrizioneTipo(tipo);

            // Any character other than '0' shows "escluso". The designer's placeholder dots are
            // replaced in both branches, so they never stay visible once the form has loaded.
            if (stato != '0') { lblStato.Text = "escluso"; }
            else { lblStato.Text = ""; }
            
            // Called last, after the text fields, so a failure while loading the image would leave
            // the text already filled in.
            ShowImage(tipo);
        }

        /// <summary>
        /// Sets picDevice.Image from a program resource chosen by the type code. Codes that share a
        /// device family reach one shared assignment through goto case, and several codes only
        /// break. Because the form calls this once from Load, those codes leave the picture box
        /// without an image.
        /// </summary>
        private void ShowImage(char type)
        {
            // Turns the character into its numeric code by its distance from '0'. For example, '1'
            // gives 1, 'A' (65) gives 17, and 'P' (80) gives 32. Codes above 9 therefore use
            // non-digit characters.
            int tipo = type - '0';

            // The case labels here match those in GetDescrizioneTipo, so a new device code has to
            // be added to both switches to get a picture and a description.
            switch (tipo)
            {
                // The empty device type sets no image; the description method still writes text
                // for it.
                case 0: // seleziono DEVICE TYPE VUOTO
                    break;

                // Every resource lookup asks Program.GetResourceImage for a name plus
                // ImageFormat.Jpeg. The name passed is not always the same as the model name
                // written in the comment.
                case 1:
                    // MC_D
                    picDevice.Image = Program.GetResourceImage("MC_D", ImageFormat.Jpeg);
                    break;

                case 2:
                    // MCP50A
                    break;

                case 16:
                    // MC
                    break;
                case 17:
                    // DF-MCZ (MC_Z)
                    // adattatore convenzionale
                    picDevice.Image = Program.GetResourceImage("MCZ", ImageFormat.Jpeg);
                    break;

                // Target of every I/O module code from 33 to 52, so all of them show the same
                // "MIO" picture.
                case 32:
                    // M40
                    // 4 ingressi
                    picDevice.Image = Program.GetResourceImage("MIO", ImageFormat.Jpeg);
                    break;

                // goto case 32 jumps into that case's body, so the image assignment is written
                // only once for the whole group.
                case 33:
                    // M30
                    // 3 ingressi
                    goto case 32;
                    

                case 34:
                    // M20
                    // 2 ingressi
                    goto case 32;
                    

                case 35:
                    // M10
                    // 1 ingresso
                    goto case 32;
                    

                case 36:
                    // M04
                    // 4 uscite
                    goto case 32;
                    

                case 37:
                    // M03
                    // 3 uscite
                    goto case 32;
                    

                case 38:
                    // M02
                    // 2 uscite
                    goto case 32;
                    

                case 39:
                    // M01
                    // 1 uscita
                    goto case 32;
                    

                case 40:
                    // M31
                    // 3 ingressi, 1 uscita
                    goto case 32;
                    

                case 41:
                    // DF-M22 (M22)
                    // 2 ingressi, 2 uscite
                    goto case 32;
                    

                case 42:
                    // M13
                    // 1 ingresso, 3 uscite
                    goto case 32;
                    

                case 43:
                    // M21
                    // 2 ingressi, 1 uscita
                    goto case 32;
                    

                case 44:
                    // M12 
                    // 1 ingresso, 2 uscite                   
                    goto case 32;
                    

                case 45:
                    // M11                    
                    // 1 ingresso, 1 uscita
                    goto case 32;
                    

                case 48:
                    // DF-MIO40 (MIO_40)                    
                    // 4 ingressi
                    goto case 32;
                    
                case 49:
                    // MIO_31                    
                    // 3 ingressi, 1 uscita

                    goto case 32;
                    

                case 50:
                    // MIO_22 
                    
                    
                    
                    // 2 ingressi, 2 uscite

                    goto case 32;
                    

                case 51:
                    // MIO_13
                    
                    
                    // 1 ingresso, 3 uscite

                    goto case 32;
                    

                case 52:
                    // DF-MIO04 (MIO_04)                    
                    // 4 uscita

                    goto case 32;
                    

                // Codes 60 and 61 share the "MOUT_240" picture, while code 63 loads the different
                // "MOUT" resource.
                case 60:
                    // MOUT240 
                    // 1 uscita 230V AC
                    picDevice.Image = Program.GetResourceImage("MOUT_240",ImageFormat.Jpeg);
                    break;

                case 61:
                    // MOUT240_2                    
                    // 2 uscite 230V AC
                    goto case 60;
                    

                // Single-input module with its own resource, not part of the code-32 group.
                case 62:
                    // DF-MINP (MINP)                    
                    // 1 ingresso
                    picDevice.Image = Program.GetResourceImage("MINP", ImageFormat.Jpeg);
                    break;

                // Loads a separate "MOUT" resource instead of jumping to case 60.
                case 63:
                    // MOUT
                    
                    
                    // 1 uscita
                    picDevice.Image = Program.GetResourceImage("MOUT", ImageFormat.Jpeg);
                    break;

                // The siren code 64 sets no picture, so only its description appears.
                case 64:
                    // SF
                    
                    
                    // sirena
                    break;
                    

                // Each siren pair here (plain and "con isolatore") shares one picture: 65/66 use
                // WSOU, 67–70 use WSST, 71/72 use BSOU and 73/74 use BSST.
                case 65:
                    // DF51-WSOU (WSOU)                    
                    // sirena
                    picDevice.Image = Program.GetResourceImage("WSOU", ImageFormat.Jpeg);
                    break;

                case 66:
                    // DF51-WSOU-IS (WSOUIS)                   
                    // sirena con isolatore
                    goto case 65;
                    

                case 67:
                    // DF51-WSST (WSST)                    
                    // sirena
                    picDevice.Image = Program.GetResourceImage("WSST", ImageFormat.Jpeg);
                    break;

                case 68:
                    // DF51-WSST-IS (WSSTIS)                    
                    // sirena con isolatore
                    goto case 67;
                    

                case 69:
                    // WSTR
                    
                    
                    // sirena
                    goto case 67;
                    

                case 70:
                    // WSTRIS                    
                    // sirena con isolatore
                    goto case 67;
                    

                case 71:
                    // DF51-BSOU (BSOU)                    
                    // sirena
                    picDevice.Image = Program.GetResourceImage("BSOU", ImageFormat.Jpeg);
                    break;

                case 72:

                    // DF51-BSOU-IS (BSOUIS)                   
                    // sirena con isolatore
                    goto case 71;
                    

                case 73:
                    // DF51-BSST (BSST)                    
                    // sirena
                    picDevice.Image = Program.GetResourceImage("BSST", ImageFormat.Jpeg);
                    break;

                case 74:
                    // DF51-BSST-IS (BSSTIS)                    
                    // sirena con isolatore

                    goto case 73;
                    

                // Codes 75 and 76 are sirens but set no picture, unlike 69 and 70, which jump to
                // case 67.
                case 75:
                    // BSTR
                    
                    
                    // sirena
                    break;
                    

                case 76:
                    // BSTRIS
                     
                    
                    // sirena con isolatore
                    break;
                    

                // Target for codes 81, 96 and 97 as well, so the smoke-sensor codes 96 and 97 also
                // show the "T110" picture.
                case 80:
                    // DF21-RI-IS (T110)                    
                    // termovelocimetrico
                    picDevice.Image = Program.GetResourceImage("T110", ImageFormat.Jpeg);
                    break;

                case 81:
                    // DF21-RI (T110IS)
                    
                    
                    // termovelocimetrico con isolatore
                    goto case 80;
                    

                // Jumps to case 80, so this code shows the same picture as the heat sensors.
                case 96:
                    // DF20-RI (S130)
                    
                    
                    // ottico fumo
                    goto case 80;
                    

                case 97:
                    // DF20-RI-IS (S130IS)
                    
                    
                    // ottico fumo con isolatore
                    goto case 80;
                    

                // Codes 112 and 113 load the resource named "S140", although the model name is
                // M140.
                case 112:
                    // DF22-RI (M140)                    
                    // ottico/termico
                    picDevice.Image = Program.GetResourceImage("S140", ImageFormat.Jpeg);
                    break;

                case 113:
                    // DF22-RI-IS (M140IS)                    
                    // ottico/termico con isolatore
                    goto case 112;
                    

                // Highest code handled; the one character needed is '0' + 128, which lies outside
                // the ASCII range but is still a valid char.
                case 128:
                    // R130-TTE (MCP150)                    
                    // pulsante
                    picDevice.Image = Program.GetResourceImage("MCP150", ImageFormat.Jpeg);
                    break;

                // Any other code, including negative values from characters below '0', leaves the
                // picture box unchanged.
                default:
                    break;
            }
        }

        // QUESTO METODO è USATO PER FAR VEDERE PER CIASCUNA FINESTRA IL TIPO DI DISPOSITIVO
        private string[] GetDescrizioneTipo(char type)
        {
            // Always returns exactly three entries: model name, Italian description and English
            // category. Each starts empty so that unknown codes and partly filled cases still give
            // three lines.
            string[] s = new string[3];

            s[0] = "";
            s[1] = "";
            s[2] = "";

            // Same conversion as in ShowImage, so both switches read one code from the same
            // character.
            int tipo = type - '0';

            switch (tipo)
            {
                // The only case that gives text to the empty type; it leaves the third line empty.
                case 0: // seleziono DEVICE TYPE VUOTO
                    s[0] = "EmptyDeviceType";
                    s[1] = "non presente";
                    s[2] = "";
                    break;
                
                case 1:
                    // MC_D
                    s[0] = "MC_D";
                    s[1] = "base indirizzata";
                    s[2] = "addressing modules";
                    break;

                // The model name and category are set, but the description line stays empty.
                case 2:
                    // MCP50A
                    
                    s[0] = "MCP50A";
                    s[1] = "";
                    s[2] = "addressing modules";
                    break;

                // Another case with the middle line left empty; the category is "zone monitors",
                // like case 17.
                case 16:
                    s[0] = "MC";
                    s[1] = "";
                    s[2] = "zone monitors";
                    break;
                case 17:
                    // DF-MCZ (MC_Z)
                    // adattatore convenzionale
                    
                    s[0] = "DF-MCZ (MC_Z)";
                    s[1] = "adattatore convenzionale";
                    s[2] = "zone monitors";
                    break;

                // From here to case 63, each code is described on its own, while ShowImage folds
                // most of them onto shared pictures.
                case 32:
                    // M40
                    // 4 ingressi
                    s[0] = "M40";
                    s[1] = "4 ingressi";
                    s[2] = "I/O modules";
                    break;

                case 33:
                    // M30
                    // 3 ingressi
                    s[0] = "M30";
                    s[1] = "3 ingressi";
                    s[2] = "I/O modules";
                    break;

                case 34:
                    // M20
                    // 2 ingressi
                    s[0] = "M20";
                    s[1] = "2 ingressi";
                    s[2] = "I/O modules";
                    break;

                case 35:
                    // M10
                    // 1 ingresso
                    s[0] = "M10";
                    s[1] = "1 ingresso";
                    s[2] = "I/O modules";
                    break;

                case 36:
                    // M04
                    // 4 uscite
                    s[0] = "M04";
                    s[1] = "4 uscite";
                    s[2] = "I/O modules";
                    break;

                case 37:
                    // M03
                    // 3 uscite
                    s[0] = "M03";
                    s[1] = "3 uscite";
                    s[2] = "I/O modules";
                    break;

                case 38:
                    // M02
                    // 2 uscite
                    s[0] = "M02";
                    s[1] = "2 uscite";
                    s[2] = "I/O modules";
                    break;

                case 39:
                    // M01
                    // 1 uscita
                    s[0] = "M01";
                    s[1] = "1 uscita";
                    s[2] = "I/O modules";
                    break;

                case 40:
                    // M31
                    // 3 ingressi, 1 uscita
                    s[0] = "M31";
                    s[1] = "3 ingressi, 1 uscita";
                    s[2] = "I/O modules";
                    break;

                case 41:
                    // DF-M22 (M22)
                    // 2 ingressi, 2 uscite
                    s[0] = "DF-M22 (M22)";
                    s[1] = "2 ingressi, 2 uscite";
                    s[2] = "I/O modules";
                    break;

                case 42:
                    // M13
                    // 1 ingresso, 3 uscite
                    s[0] = "M13";
                    s[1] = "1 ingresso, 3 uscite";
                    s[2] = "I/O modules";
                    break;

                case 43:
                    // M21
                    // 2 ingressi, 1 uscita
                    s[0] = "M21";
                    s[1] = "2 ingressi, 1 uscita";
                    s[2] = "I/O modules";
                    break;

                case 44:
                    // M12                    
                    // 1 ingresso, 2 uscite
                    s[0] = "M12";
                    s[1] = "1 ingresso, 2 uscite";
                    s[2] = "I/O modules";
                    break;

                case 45:
                    // M11                    
                    // 1 ingresso, 1 uscita
                    s[0] = "M11";
                    s[1] = "1 ingresso, 1 uscita";
                    s[2] = "I/O modules";
                    break;

                case 48:
                    // DF-MIO40 (MIO_40)                    
                    // 4 ingressi
                    s[0] = "DF-MIO40 (MIO_40)";
                    s[1] = "4 ingressi";
                    s[2] = "I/O modules";
                    break;

                case 49:
                    // MIO_31                    
                    // 3 ingressi, 1 uscita
                    s[0] = "MIO_31";
                    s[1] = "3 ingressi, 1 uscita";
                    s[2] = "I/O modules";
                    break;

                case 50:
                    // MIO_22                    
                    // 2 ingressi, 2 uscite
                    s[0] = "MIO_22";
                    s[1] = "2 ingressi, 2 uscite";
                    s[2] = "I/O modules";
                    break;

                case 51:
                    // MIO_13                    
                    // 1 ingresso, 3 uscite
                    s[0] = "MIO_13";
                    s[1] = "1 ingresso, 3 uscite";
                    s[2] = "I/O modules";
                    break;

                case 52:
                    // DF-MIO04 (MIO_04)                    
                    // 4 uscita
                    s[0] = "DF-MIO04 (MIO_04)";
                    s[1] = "4 uscita";
                    s[2] = "I/O modules";
                    break;

                case 60:
                    // MOUT240                    
                    // 1 uscita 230V AC
                    s[0] = "MOUT240";
                    s[1] = "1 uscita 230V AC";
                    s[2] = "I/O modules";
                    break;

                case 61:
                    // MOUT240_2                    
                    // 2 uscite 230V AC
                    s[0] = "MOUT240_2";
                    s[1] = "2 uscite 230V AC";
                    s[2] = "I/O modules";
                    break;

                case 62:
                    // DF-MINP (MINP)                    
                    // 1 ingresso
                    s[0] = "DF-MINP (MINP)";
                    s[1] = "1 ingresso";
                    s[2] = "I/O modules";
                    break;

                case 63:
                    // MOUT                    
                    // 1 uscita
                    s[0] = "MOUT";
                    s[1] = "1 uscita";
                    s[2] = "I/O modules";
                    break;

                // Code 64 gets text here even though ShowImage sets no picture for it.
                case 64:
                    // SF                    
                    // sirena
                    s[0] = "SF";
                    s[1] = "sirena";
                    s[2] = "sirens";
                    break;

                case 65:
                    // DF51-WSOU (WSOU)                    
                    // sirena
                    s[0] = "DF51-WSOU (WSOU)";
                    s[1] = "sirena";
                    s[2] = "sirens";
                    break;

                case 66:
                    // DF51-WSOU-IS (WSOUIS)                   
                    // sirena con isolatore
                    s[0] = "DF51-WSOU-IS (WSOUIS)";
                    s[1] = "sirena con isolatore";
                    s[2] = "sirens";
                    break;

                case 67:
                    // DF51-WSST (WSST)                    
                    // sirena
                    s[0] = "DF51-WSST (WSST)";
                    s[1] = "sirena";
                    s[2] = "sirens";
                    break;

                case 68:
                    // DF51-WSST-IS (WSSTIS)                    
                    // sirena con isolatore
                    s[0] = "DF51-WSST-IS (WSSTIS)";
                    s[1] = "sirena con isolatore";
                    s[2] = "sirens";
                    break;

                case 69:
                    // WSTR                    
                    // sirena
                    s[0] = "WSTR";
                    s[1] = "sirena";
                    s[2] = "sirens";
                    break;

                case 70:
                    // WSTRIS                    
                    // sirena con isolatore
                    s[0] = "WSTRIS";
                    s[1] = "sirena con isolatore";
                    s[2] = "sirens";
                    break;

                case 71:
                    // DF51-BSOU (BSOU)                    
                    // sirena
                    s[0] = "DF51-BSOU (BSOU)";
                    s[1] = "sirena";
                    s[2] = "sirens";
                    break;

                case 72:
                    // DF51-BSOU-IS (BSOUIS)                   
                    // sirena con isolatore
                    s[0] = "DF51-BSOU-IS (BSOUIS)";
                    s[1] = "sirena con isolatore";
                    s[2] = "sirens";
                    break;

                case 73:
                    // DF51-BSST (BSST)                    
                    // sirena
                    s[0] = "DF51-BSST (BSST)";
                    s[1] = "sirena";
                    s[2] = "sirens";
                    break;

                case 74:
                    // DF51-BSST-IS (BSSTIS)                    
                    // sirena con isolatore
                    s[0] = "DF51-BSST-IS (BSSTIS)";
                    s[1] = "sirena con isolatore";
                    s[2] = "sirens";
                    break;

                case 75:
                    // BSTR                    
                    // sirena
                    s[0] = "BSTR";
                    s[1] = "sirena";
                    s[2] = "sirens";
                    break;

                case 76:
                    // BSTRIS                    
                    // sirena con isolatore
                    s[0] = "BSTRIS";
                    s[1] = "sirena con isolatore";
                    s[2] = "sirens";
                    break;

                case 80:
                    // DF21-RI-IS (T110)                    
                    // termovelocimetrico
                    s[0] = "DF21-RI-IS (T110)";
                    s[1] = "termovelocimetrico";
                    s[2] = "heat sensors";
                    break;

                case 81:
                    // DF21-RI (T110IS)
                    // termovelocimetrico con isolatore
                    s[0] = "DF21-RI (T110IS)";
                    s[1] = "termovelocimetrico con isolatore";
                    s[2] = "heat sensors";
                    break;

                case 96:
                    // DF20-RI (S130)
                    // ottico fumo
                    s[0] = "DF20-RI (S130)";
                    s[1] = "ottico fumo";
                    s[2] = "smoke sensors";
                    break;

                case 97:
                    // DF20-RI-IS (S130IS)
                    // ottico fumo con isolatore
                    s[0] = "DF20-RI-IS (S130IS)";
                    s[1] = "ottico fumo con isolatore";
                    s[2] = "smoke sensors";
                    break;

                case 112:
                    // DF22-RI (M140)                    
                    // ottico/termico
                    s[0] = "DF22-RI (M140)";
                    s[1] = "ottico/termico";
                    s[2] = "multicriteria sensors";
                    break;

                case 113:
                    // DF22-RI-IS (M140IS)                    
                    // ottico/termico con isolatore
                    s[0] = "DF22-RI-IS (M140IS)";
                    s[1] = "ottico/termico con isolatore";
                    s[2] = "multicriteria sensors";
                    break;

                case 128:
                    // R130-TTE (MCP150)                    
                    // pulsante
                    s[0] = "R130-TTE (MCP150)";
                    s[1] = "pulsante";
                    s[2] = "manual call points";
                    break;

                // An unknown code returns the three empty strings set at the start, so txtTipo
                // shows blank lines and no exception is thrown.
                default:
                    break;
            }
            // The caller assigns the array straight to TextBox.Lines.
            return s;
        }

        /// <summary>
        /// Wired to btnOK in the designer. It only closes the form and reports no result to the
        /// caller.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
