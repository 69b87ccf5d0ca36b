/*
 * A WPF tab control that lists the zones of one line of a board in a data grid. It lets the user
 * change a zone's type inline or open a dialog for the other fields, tracks unsaved changes, and
 * exports the zone table to a PDF. Linea and Scheda must be set before ApriScheda runs, because it
 * binds the grid and fills the type column's choices. Cell edits raise the unsaved flag, and a
 * changed type also raises a pending-refresh flag that the next current-cell change clears by
 * rebinding the grid. Saving serializes the whole Globals.Impianto, not just this line.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using S040Configurazione.Classi;
using S040Configurazione.Forms;

namespace S040Configurazione.UserControls
{
  public partial class UcZoneDispositivo : UserControl, ITabbedMDI
  {
    /// <summary>
    /// Pending-refresh flag: set by dgrZone_CurrentCellChanged's partner handler when a committed
    /// type edit changes the value, and cleared after the grid is rebound.
    /// </summary>
    private bool _aggiornaDs;
    public  LineaS441   Linea;
    public  SchedaS441  Scheda;
    /// <summary>
    /// Set at the end of every cell edit and cleared only by SaveZone.
    /// </summary>
    private bool        _unsaved;
    /// <summary>
    /// Deep copy of Linea taken in ApriScheda before the grid is bound.
    /// </summary>
    public  LineaS441   VecchiaLinea;

    public event delClosed CloseInitiated;

    public string UniqueTabName
    {
      get { return "tbZone"; }
    }

    public string Title
    {
      get { return FindResource("Zone").ToString(); }
    }

    public string ImageSource
    {
      get { return ""; }
    }

    public UcZoneDispositivo()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Returns true at once when nothing is unsaved; otherwise closing depends on the save prompt.
    /// </summary>
    public bool CanClose(bool confermato)
    {
      if (_unsaved)
      {
        return ControllaSalvataggio(confermato);
      }

      return true;
    }

    public void RefreshControl()
    {
      // ItemsSource is cleared first because assigning the same collection again would not change
      // the property, so the rows would not be rebuilt.
      dgrZone.ItemsSource = null;
      dgrZone.ItemsSource = Linea.Zone;
    }

    public void Stampa()
    {
      try
      {
        var dlg = new System.Windows.Forms.SaveFileDialog();

        // Globals.Stampa receives the suggested file name: the localized title, a dash, and a
        // day-month-year-hourminutesecond timestamp with a .pdf extension.
        Globals.Stampa(ref dlg, FindResource("Zone") + "-" + DateTime.Now.ToString("dd-MM-yyyy-HHmmss") + ".pdf");

        var proc = new System.Diagnostics.Process();

        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
          try
          {
            // The file is handed to Process.Start only if the PDF was written without error;
            // otherwise an error box is shown.
            if (StampaZone(dlg.FileName))
            {
              proc.EnableRaisingEvents = false;
              proc.StartInfo.FileName = dlg.FileName;
              proc.Start();
            }
            else
            {
              MessageBox.Show(FindResource("ErroreStampa").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
          }
          catch (Exception ex)
          {
            App.log.WriteLog(GetType().Name, "Stampa", "Errore nell'apertura della stampa", ex);
          }
        }
      }
      catch (Exception ex)
      {
        App.log.WriteLog(GetType().Name, "Stampa", "Errore nella stampa", ex);
      }
    }

    /// <summary>
    /// When confermato is true the zones are saved without asking, and since SaveZone clears
    /// _unsaved, the prompt is skipped. Otherwise Yes saves and returns the save result, No returns
    /// true and discards, and Cancel returns false so the tab stays open.
    /// </summary>
    public bool ControllaSalvataggio(bool confermato)
    {
      if (confermato)
      {
        SaveZone();
      }
      if (_unsaved)
      {
        switch (MessageBox.Show(FindResource("MsgSalva").ToString(), App.App_Name, MessageBoxButton.YesNoCancel,
                                MessageBoxImage.Question))
        {
          case MessageBoxResult.Cancel:
            {
              return false;
            }
          case MessageBoxResult.Yes:
            {
              return SaveZone();
            }
          default:
            {
              return true;
            }
        }
      }

      return true;
    }

    public bool SaveZone()
    {
      // The flag is cleared before serializing, and the method returns true whatever happens;
      // SerializeToXml is not wrapped in a try here.
      _unsaved = false;
      Globals.SerializeToXml(Globals.Impianto);

      return true;
    }

    public void ApriScheda()
    {
      try
      {
        // The snapshot is taken before the grid is bound, so it holds the line as it was when the
        // tab opened.
        VecchiaLinea           = ObjectCopier.Clone<LineaS441>(Linea);
        dgrZone.ItemsSource    = Linea.Zone;

        // Carica il tipo zona
        var cmbcolTipoZona     = (DataGridComboBoxColumn)dgrZone.Columns[(int)Colonne.Tipo];
        var listaTipiZona      = new List<ComboBoxItem>();

        // Builds five entries, for i from 0 to 4 inclusive. Each one has text from the resources
        // TZona0 to TZona4 and a Tag holding the matching TipoZona value.
        for (int i = 0; i <= 4; i++)
        {
          var cb = new ComboBoxItem
                     {
                       Content = FindResource("TZona" + i).ToString(),
                       Tag     = (Classi.TipoZona)i
                     };
          listaTipiZona.Add(cb);
        }

        cmbcolTipoZona.ItemsSource = listaTipiZona;
      }
      catch (Exception ex)
      {
        App.log.WriteLog(GetType().Name, "apriScheda", "Errore nell'apertura della scheda", ex);
      }
    }

    private void btnModifica_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // SelectedIndex is -1 when no row is selected, and that case shows a warning instead of
        // the dialog.
        if (dgrZone.SelectedIndex >= 0)
        {
          ZonaDispositivo zd  = (ZonaDispositivo) dgrZone.SelectedItem;
          var             dlg = new wndZonaDispositivo
                                  {
                                    Title = FindResource("ucZoneDispositivo.ModificaZona") + zd.NumZonaDispositivo.ToString() + " - " + FindResource("Linea") + Linea.NumLinea + " - " + FindResource("Unita") + " " + Scheda.NomeScheda
                                  };

          dlg.ucZonaDispositivo.zona    = zd;
          dlg.ucZonaDispositivo.linea   = Linea;
          dlg.ucZonaDispositivo.scheda  = Scheda;
          dlg.ucZonaDispositivo.zona    = (ZonaDispositivo)dgrZone.SelectedItem;
          // apriZona is called only after zona, linea and scheda are assigned, so the dialog loads
          // from the selected zone.
          dlg.ucZonaDispositivo.apriZona();

          dlg.ShowDialog();

          // After the modal dialog closes, the line is taken back from the dialog and the grid is
          // rebound so edits made there appear.
          Linea                      = dlg.ucZonaDispositivo.linea;
          dgrZone.ItemsSource        = null;
          dgrZone.ItemsSource        = Linea.Zone;
        }
        else
        {
          MessageBox.Show(FindResource("SelezionaZona").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
      }
      catch (Exception ex)
      {
        App.log.WriteLog(GetType().Name, "btnModifica_Click", "Errore nella modifica della scheda", ex);
      }
    }

    private void dgrZone_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
    {
      try
      {
        ZonaDispositivo zd = (ZonaDispositivo)e.Row.Item;

        // Cleared on every edit end, so only the edit that actually changes a type requests a
        // refresh.
        _aggiornaDs = false;

        // Only committed edits in the column whose display position equals Colonne.Tipo (3) go
        // through the type logic.
        if (e.EditAction == DataGridEditAction.Commit && e.Column.DisplayIndex == (int)Colonne.Tipo)
        {
          var combo = (ComboBox)e.EditingElement;

          if (combo.SelectedValue != null)
          {
            // An empty selected value is read as "0". For example, if the current TZona is 2 and
            // the combo holds "3", the flag is set and TZona becomes 3; if it holds "2", no
            // refresh is requested.
            if ((int)zd.TZona != Convert.ToInt32(combo.SelectedValue.ToString() != "" ? combo.SelectedValue : "0"))
            {
              _aggiornaDs = true;
            }

            zd.TZona = (Classi.TipoZona)Convert.ToInt32(combo.SelectedValue.ToString() != "" ? combo.SelectedValue : "0");
          }

          // Se la zona è impostata a 'non utilizzata' viene disabilitata
          zd.Abilitata = zd.TZona != Classi.TipoZona.NA && (zd.TZona != Classi.TipoZona.NonUtilizzata);
        }

        // Set for every edit end, including cancelled edits and columns other than the type
        // column.
        _unsaved = true;
      }
      catch (Exception ex)
      {
        App.log.WriteLog(GetType().Name, "dgrZone_CellEditEnding", "Errore", ex);
      }
    }

    private void dgrZone_CurrentCellChanged(object sender, EventArgs e)
    {
      try
      {
        // CurrentCell.Column is null when no cell is current, and a refresh is done only if the
        // last edit changed a type.
        if (dgrZone.CurrentCell.Column != null && _aggiornaDs)
        {
          // Commit then cancel leaves edit mode before the source is replaced. The rebind redraws
          // the rows with the recomputed Abilitata value.
          dgrZone.CommitEdit();
          dgrZone.CancelEdit();
          dgrZone.ItemsSource = null;
          dgrZone.ItemsSource = Linea.Zone;

          _aggiornaDs         = false;
        }
      }
      catch (Exception ex)
      {
        App.log.WriteLog(GetType().Name, "dgrZone_CurrentCellChanged", "Errore", ex);
      }
    }

    /// <summary>
    /// Writes an A4 PDF of the zones to path and returns true on success. On any exception it
    /// closes the document and stream if they exist, logs the error and returns false.
    /// </summary>
    private bool StampaZone(string path)
    {
      iTextSharp.text.Document doc = null;
      System.IO.FileStream fs = null;
      try
      {
        string intestazione = "";
        // Line number 1 gets the Linea1 heading; any other number gets the Linea2 heading.
        if (Linea.NumLinea == 1)
        {
          intestazione = " - " + FindResource("Ucc.Linea1");
        }
        else
        {
          intestazione = " - " + FindResource("Ucc.Linea2");
        }
        
        string titolo = FindResource("Zone") + " " + FindResource("Scheda") + " " + Scheda.NomeScheda + intestazione;

        doc = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4, Globals.MLeft, Globals.MRight, Globals.MTopTab, Globals.MBottom);
        // The page object is attached below as the writer's page event and receives the title
        // text.
        var page = new pdfPage(titolo, this, true);
        fs = new System.IO.FileStream(path, System.IO.FileMode.Create);
        var w    = iTextSharp.text.pdf.PdfWriter.GetInstance(doc, fs);

        w.PageEvent = page;

        // The document must be opened before any content is added to it.
        doc.Open();

        var fnt      = iTextSharp.text.FontFactory.GetFont("Helvetica", 8, iTextSharp.text.Font.NORMAL);
        var fntbold  = iTextSharp.text.FontFactory.GetFont("Helvetica", 8, iTextSharp.text.Font.BOLD);

        // The zone table is added only when the line has at least one device, yet its rows come
        // from Linea.Zone.
        if (Linea.Dispositivi.Count > 0)
        {
          // Relative column widths out of a total of 47, so the title column takes 16/47, about
          // 34% of the width.
          var wid  = new[] { 3, 4, 16, 14, 10 };

          var tbl  = new iTextSharp.text.Table(5)
                       {
                         Width                   = 100,
                         Spacing                 = 1,
                         Padding                 = 1,
                         BorderColor             = iTextSharp.text.BaseColor.Black
                       };

          tbl.SetWidths(wid);
          tbl.DefaultHorizontalAlignment          = iTextSharp.text.Element.ALIGN_LEFT;
          tbl.DefaultVerticalAlignment            = iTextSharp.text.Element.ALIGN_MIDDLE;

          // The header row has five cells to match Table(5). Cells fill row by row, so each zone
          // below must add exactly five cells.
          var cellZone        = new iTextSharp.text.Cell(new iTextSharp.text.Phrase("Num.", fntbold));
          tbl.AddCell(cellZone);
          cellZone            = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(FindResource("Abilitato").ToString(),     fntbold));
          tbl.AddCell(cellZone);
          cellZone            = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(FindResource("Titolazione").ToString(),   fntbold));
          tbl.AddCell(cellZone);
          cellZone            = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(FindResource("TipoZona").ToString(),      fntbold));
          tbl.AddCell(cellZone);
          cellZone            = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(FindResource("Dispositivi").ToString(),   fntbold));
          tbl.AddCell(cellZone);


          foreach (var zd in Linea.Zone)
          {
            cellZone            = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(zd.NumZonaDispositivo.ToString(),                     fnt));
            tbl.AddCell(cellZone);
            // An enabled zone is marked with X, and a disabled one is left blank.
            cellZone            = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(zd.Abilitata ? "X" : " ",                             fnt));
            tbl.AddCell(cellZone);
            cellZone            = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(zd.Titolazione,                                       fnt));
            tbl.AddCell(cellZone);
            // Uses the same TZona resource keys as the grid's combo, so the printed type matches
            // what the grid shows.
            cellZone            = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(FindResource("TZona" + (int)zd.TZona).ToString(),     fnt));
            tbl.AddCell(cellZone);
            cellZone            = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(zd.sDispositivi,                                      fnt));
            tbl.AddCell(cellZone);
          }

          doc.Add(tbl);
        }

        // Closing the document finishes the PDF, and only then is the file stream closed.
        doc.Close();
        fs.Close();

        return true;
      }
      catch (Exception ex)
      {
        if (doc != null && doc.IsOpen()) doc.Close();
        if (fs != null) fs.Close();
        App.log.WriteLog(GetType().Name, "StampaZone", "Errore nella stampa", ex);
        return false;
      }
    }

    #region Nested type: Colonne

    /// <summary>
    /// Grid column indices used to find the type column and to test edits; they must follow the
    /// column order of dgrZone.
    /// </summary>
    private enum Colonne
    {
      NumZona      = 0,
      Abilitato    = 1,
      Titolazione  = 2,
      Tipo         = 3,
      Dispositivi  = 4
    }

    #endregion
  }
}
