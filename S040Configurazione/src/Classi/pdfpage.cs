/*
 * Adds a header and a "page N of total" footer to every page of an iTextSharp PDF by handling the
 * writer's page events. OnOpenDocument creates the shared total-pages template and the Helvetica
 * font, so it must run before the page events that use them. OnStartPage draws a table with the
 * logo, an optional plant description and the title at the top of each page. OnEndPage writes the
 * page label and places the still-empty template, and OnCloseDocument finally writes the page
 * count into that template, so it appears on every page.
 */
using System;
using System.Windows;
using System.IO;
using S040Configurazione.UserControls;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.xml.xmp;
using System.Drawing.Imaging;


using System.IO.Ports;

namespace S040Configurazione.Classi
{
    /// <summary>
    /// Classe di gestione della pagina
    /// </summary>
    public class pdfPage : PdfPageEventHelper
    {
        #region Variabili
        /// <summary>
        /// FrameElement di appoggio
        /// </summary>
        protected FrameworkElement fe;
        /// <summary>
        /// Font
        /// </summary>
        protected Font font;
        /// <summary>
        /// Font base Helvetica
        /// </summary>
        protected BaseFont helv;
        /// <summary>
        /// Titolo del documento
        /// </summary>
        protected String titolo;
        /// <summary>
        /// Template del numero totale di pagine
        /// </summary>
        protected PdfTemplate total;
        /// <summary>
        /// Controls whether the cell with the plant description is added to the header table; it
        /// defaults to true but the constructor always overwrites it.
        /// </summary>
        protected Boolean bDescrImpianto = true;
        #endregion

        #region Inizializzatori/Distruttori
        /// <summary>
        /// Inizializzatore
        /// </summary>
        /// <param name="titoloS">Titolo del documento</param>
        public pdfPage(String titoloS,FrameworkElement frameworkElement,Boolean descrImpianto)
        {
            titolo = titoloS;
            fe = frameworkElement;
            bDescrImpianto = descrImpianto;
        }
        #endregion

        #region Metodi
        #region OnOpenDocument
        /// <summary>
        /// Override di onopendocument
        /// </summary>
        /// <param name="writer">Writer</param>
        /// <param name="document">Documento</param>
        public override void OnOpenDocument(PdfWriter writer, Document document)
        {
            // The template is drawn into only in OnCloseDocument, so every page refers to the same
            // object and shows the final count once the document is closed.
            total = writer.DirectContent.CreateTemplate(100, 100);
            total.BoundingBox = new iTextSharp.text.Rectangle(-20, -20, 100, 100);
            // Standard Type1 Helvetica with CP1252 encoding, not embedded; it is used at size 8
            // both for the footer label and for the number in the template.
            helv = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
        }
        #endregion

        #region OnStartPage
        /// <summary>
        /// Inizio paginazione
        /// </summary>
        /// <param name="writer">Writer</param>
        /// <param name="doc">Documento</param>
        public override void OnStartPage(PdfWriter writer, Document doc)
		{
            // Usable width between the margins, split 1/7 for the logo and 6/7 for the text, e.g.
            // 595 wide with 36 margins gives 523, so about 74.7 and 448.3.
            Single table_width = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            
            PdfPTable pTable = new PdfPTable(2);
            float[] widths = new float[] { table_width / 7f, table_width / 7f *6f};
            pTable.SetWidths(widths);
            pTable.TotalWidth = table_width;
            pTable.SpacingAfter = 5;
            pTable.HorizontalAlignment = Element.ALIGN_LEFT;


            // The logo resource is read as BMP bytes and scaled to 5% of its size.
            Image pLogo = Image.GetInstance(Globals.GetResourceImageByte("Logo", ImageFormat.Bmp));
            pLogo.ScalePercent(5F);
            PdfPCell cl = new PdfPCell(pLogo);
            cl.HorizontalAlignment = Element.ALIGN_LEFT;
            cl.Border = 0;
            pTable.AddCell(cl);

            // The label comes from the window's resources, so it follows the loaded language; the
            // cell is built every time but added only when bDescrImpianto is set.
            Paragraph cImpianto = new Paragraph(fe.FindResource("Descrizione") + " " + Globals.Impianto.sDescrizione);
            cl = new PdfPCell(cImpianto);
            cl.HorizontalAlignment = Element.ALIGN_LEFT;
            cl.VerticalAlignment = Element.ALIGN_BOTTOM;
            cl.Border = 0;
            if(bDescrImpianto)
                pTable.AddCell(cl);

            cl = new PdfPCell(new Paragraph(titolo));
            cl.HorizontalAlignment = Element.ALIGN_LEFT;
            cl.VerticalAlignment = Element.ALIGN_BOTTOM;
            cl.Border = 0;
            // Spans both columns, so the title takes a full row under the logo.
            cl.Colspan = 2;
            pTable.AddCell(cl);

            cl = new PdfPCell(new Phrase("\n"));
            cl.HorizontalAlignment = Element.ALIGN_LEFT;
            cl.VerticalAlignment = Element.ALIGN_BOTTOM;
            cl.Border = 0;
            pTable.AddCell(cl);

		    // write the table to an absolute position

            pTable.WriteSelectedRows(0, -1, (float)15, doc.PageSize.Height - 5, writer.DirectContent);
        }
        #endregion

        #region Fine pagina
        /// <summary>
        /// Metodo di chiusura pagina
        /// </summary>
        /// <param name="writer">Writer</param>
        /// <param name="doc">Documento</param>
        public override void OnEndPage(PdfWriter writer, Document doc)
		{
		    try
		    {
		        PdfContentByte cb = writer.DirectContent;
                // 60 points below the bottom margin line.
                float pos = doc.Bottom - 60;
		        cb.SaveState();

		        // Only the current page number is known here; the total is added later through the
		        // template.
		        String text = fe.FindResource("Pagina") + " " + writer.PageNumber + " " + fe.FindResource("di") + " ";
		        cb.BeginText();
                cb.SetTextMatrix(doc.Left, pos);
                cb.SetFontAndSize(helv, 8);
                cb.SetColorFill(BaseColor.Gray);
                cb.ShowText(text);
                cb.EndText();
                // The template is placed at the same origin as the label; what it shows is decided
                // in OnCloseDocument.
                cb.AddTemplate(total, doc.Left, pos);
                cb.RestoreState();
            }
            catch (Exception) 
            {
                
            }
		}


		#endregion

        #region OnCloseDocument

        /// <summary>
        /// CloseDocument
        /// </summary>
        /// <param name="writer">Writer</param>
        /// <param name="doc">Documento</param>
        public override void OnCloseDocument(PdfWriter writer, Document doc)
		{
		    // When the document closes, the writer's page number is already one past the last
		    // page, so a three-page document reports 4 and "3" is written.
		    total.BeginText();
		    total.SetFontAndSize(helv, 8);
		    // The x offset is the left margin plus 22 in the template's own coordinates, e.g. 58
		    // with a 36-point margin.
		    total.SetTextMatrix(doc.Left + 22, 0);
		    total.ShowText(Convert.ToString(writer.PageNumber - 1));
		    total.EndText();
		}
        #endregion
        #endregion

	}
}
