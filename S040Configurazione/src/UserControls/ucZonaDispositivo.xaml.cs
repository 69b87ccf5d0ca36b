/*
 * A WPF control for assigning a line's devices to one zone by moving list items between an in-zone
 * list and an unassigned list. The caller must set linea, scheda and zona before calling apriZona,
 * which snapshots the line and fills both lists. Moves keep each list ordered by the device number
 * in Tag and mark the view unsaved. SetDevicesZone writes the lists back onto the devices and the
 * zone, and Chiudi hands either the saved line or the snapshot to scheda.SetLine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using S040Configurazione.Classi;

namespace S040Configurazione.UserControls
{
  /// <summary>
  /// Logica di interazione per ucZonaDispositivo.xaml
  /// </summary>
  public partial class ucZonaDispositivo:UserControl, ITabbedMDI
  {
    public event delClosed CloseInitiated;
    #region ITabbedMDI Members
    /// <summary>
    /// Becomes true only when Chiudi itself closes the parent window; Chiudi resets it to false on
    /// every call.
    /// </summary>
    public bool chiudiSenzaConferma;
    public string UniqueTabName
    {
      get { return "tbModuli"; }
    }

    public string Title
    {
      get { return FindResource("Moduli").ToString(); }
    }

    public string ImageSource
    {
      get { return ""; }
    }

    /// <summary>
    /// Ignores confermato and always goes through Chiudi(false), so a successful check also closes
    /// the parent window.
    /// </summary>
    public bool CanClose(bool confermato)
    {
      return Chiudi(false);
    }

    public void RefreshControl()
    {
    }

    public void Stampa()
    {
    }

    #endregion

    public LineaS441 linea;
    public SchedaS441 scheda;
    bool unsaved = false;
    LineaS441 vecchiaLinea;
    public ucZonaDispositivo()
    {
      InitializeComponent();
    }

    public ZonaDispositivo zona;
    
    public void apriZona()
    {
      try
      {
        // Snapshot handed back to scheda if the user leaves without saving; SetDevicesZone
        // replaces it with linea itself.
        this.vecchiaLinea = linea.Clone<LineaS441>();
        this.lblNomeZona.Content = FindResource("Zona") + " " + this.zona.sTitolazione;
        GetDevicesZone();
        // The resource key uses the enum's integer value, so zone type 2 reads resource "TZona2".
        lblTipo.Content = this.FindResource("TZona" + (int)this.zona.TZona).ToString();
      }
      catch (Exception ex)
      {
        App.log.WriteLog(this.GetType().Name, "apriZona", "Errore nell'apertura della zona", ex);
      }
    }

    public void GetDevicesZone()
    {
      try
      {
        ListBoxItem item = new ListBoxItem();
        this.lbDispositiviZona.Items.Clear();
        // Devices of type NA are never listed. Devices already in another zone (NumZona neither
        // this zone nor 0) appear in neither list.
        foreach (Dispositivo dispositivo in linea.Dispositivi.Where((Dispositivo dispositivo) => dispositivo.TDispositivo != TipoDispositivo.NA))
        {
          if (dispositivo.NumZona == zona.NumZonaDispositivo)
          {
            item = new ListBoxItem();
            // The key suffix is the value's position in Enum.GetValues order, not its numeric
            // value.
            item.Content = dispositivo.NumDispositivo.ToString() + " - " + this.FindResource("TDispositivo" + Array.IndexOf(Enum.GetValues(typeof(TipoDispositivo)), dispositivo.TDispositivo));
            item.Tag = dispositivo.NumDispositivo;
            this.lbDispositiviZona.Items.Add(item);
          }
          else if (dispositivo.NumZona == 0)
          {
            item = new ListBoxItem();
            item.Content = dispositivo.NumDispositivo.ToString() + " - " + this.FindResource("TDispositivo" + Array.IndexOf(Enum.GetValues(typeof(TipoDispositivo)), dispositivo.TDispositivo));
            item.Tag = dispositivo.NumDispositivo;
            this.lbDispositiviNoZona.Items.Add(item);
          }
        }
      }
      catch (Exception ex)
      {
        App.log.WriteLog(this.GetType().Name, "GetDevicesZone", "Errore nel caricamento dei dispositivi della zona", ex);
      }
    }

    public bool SetDevicesZone()
    {
      try
      {
        Dispositivo dispositivo;
        // The zone's device list is rebuilt from scratch, in the displayed (ascending) order.
        this.zona.Dispositivi.Clear();
        foreach (ListBoxItem item in this.lbDispositiviZona.Items)
        {
          dispositivo = linea.GetDispositivoFromNum((int)item.Tag);
          dispositivo.NumZona = zona.NumZonaDispositivo;
          this.zona.Dispositivi.Add(dispositivo.NumDispositivo);
        }
        // Devices moved out are set to 0; devices of other zones, absent from both lists, keep
        // their zone.
        foreach (ListBoxItem item in this.lbDispositiviNoZona.Items)
        {
          dispositivo = linea.GetDispositivoFromNum((int)item.Tag);
          dispositivo.NumZona = 0;
        }
        unsaved = false;
        // From now on Chiudi passes this already updated line to scheda instead of the clone.
        vecchiaLinea = linea;
      }
      catch (Exception ex)
      {
        App.log.WriteLog(this.GetType().Name, "SetDevicesZone", "Errore nel salvataggio dei dispositivi della zona", ex);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Returns the insertion index that keeps lb sorted by Tag. With tags [3,7,10]: 5 gives 1, 1
    /// gives 0, 12 gives 3. An empty list gives 0. A value equal to an existing tag matches neither
    /// comparison and lands at the end.
    /// </summary>
    private int GetIndexListBox(ListBox lb, int obj)
    {
      ListBoxItem item1;
      ListBoxItem item2;
      try
      {
        for (int i = 0; i < lb.Items.Count; i++)
        {
          // With one item the only choice is before it (0) or after it (1).
          if (lb.Items.Count == 1)
          {
            item1 = (ListBoxItem)lb.Items[i];
            if (obj > (int)item1.Tag)
              return 1;
            return 0;
          }
          else if(i +1 >= lb.Items.Count )
            return lb.Items.Count;
          else
          {
            item1 = (ListBoxItem)lb.Items[i];
            item2 = (ListBoxItem)lb.Items[i + 1];
            if (obj > (int)item1.Tag && obj < (int)item2.Tag)
              return i + 1;
            else if (obj < (int)item1.Tag && obj < (int)item2.Tag)
              return i;
          }
        }
      }
      catch (Exception ex)
      {
        // On error the item is placed at index 0.
        App.log.WriteLog(this.GetType().Name, "GetIndexListBox", "Errore: obj: " + obj + " listBox: " + lb.Name, ex);
      }
      return 0;
    }

    private void SpostaDaListBox(ListBox from, ListBox to)
    {
      try
      {
        ListBoxItem item = (ListBoxItem)from.SelectedItem;
        if (item != null)
        {
          // Removed before inserting, because a WPF element can sit in only one ItemsControl at a
          // time.
          from.Items.Remove(from.SelectedItem);
          to.Items.Insert(GetIndexListBox(to, (int)item.Tag), item);
        }
        // Set even when nothing was selected, so a click with no selection still triggers the save
        // prompt.
        unsaved = true;
      }
      catch (Exception ex)
      {
        App.log.WriteLog(this.GetType().Name, "SpostaDaListBox", "Errore: from: " + from.Name + " to: " + to.Name, ex);
      }
    }

    private void SpostaTuttoDaListBox(ListBox from, ListBox to)
    {
      try
      {
        int index = 0;
        int items = from.Items.Count;
        // Walks backwards so removing row does not shift the rows still to visit; each item is
        // placed by GetIndexListBox.
        for (int row = items - 1; row >= 0; row--)
        {
          ListBoxItem item = (ListBoxItem)from.Items[row];
          from.Items.Remove(from.Items[row]);
          index = GetIndexListBox(to, (int)item.Tag);
          to.Items.Insert(index, item);
        }
        unsaved = true;
      }
      catch (Exception ex)
      {
        App.log.WriteLog(this.GetType().Name, "SpostaTuttoDaListBox", "Errore: from: "+from.Name+" to: " + to.Name, ex);
      }
    }

    private void btnSFromZone_Click(object sender, RoutedEventArgs e)
    {
      // The sensor buttons use the same helpers on the sensor list pair.
      SpostaDaListBox(this.lbSensoriZona, this.lbSensoriNoZona);
    }

    private void btnSToZone_Click(object sender, RoutedEventArgs e)
    {
      SpostaDaListBox(this.lbSensoriNoZona, this.lbSensoriZona);
    }

    private void btnSAllFromZone_Click(object sender, RoutedEventArgs e)
    {
      SpostaTuttoDaListBox(this.lbSensoriZona, this.lbSensoriNoZona);
    }

    private void btnSAllToZone_Click(object sender, RoutedEventArgs e)
    {
      SpostaTuttoDaListBox(this.lbSensoriNoZona, this.lbSensoriZona);
    }

    private void btnMFromZone_Click(object sender, RoutedEventArgs e)
    {
      SpostaDaListBox(this.lbDispositiviZona, this.lbDispositiviNoZona);
    }

    private void btnMToZona_Click(object sender, RoutedEventArgs e)
    {
      SpostaDaListBox(this.lbDispositiviNoZona, this.lbDispositiviZona);
    }

    private void btnMAllFromZone_Click(object sender, RoutedEventArgs e)
    {
      SpostaTuttoDaListBox(this.lbDispositiviZona, this.lbDispositiviNoZona);
    }

    private void btnMAllToZone_Click(object sender, RoutedEventArgs e)
    {
      SpostaTuttoDaListBox(this.lbDispositiviNoZona, this.lbDispositiviZona);
    }

    private void btnSalva_Click(object sender, RoutedEventArgs e)
    {
      // The window stays open if saving threw, since SetDevicesZone then returns false.
      if (SetDevicesZone())
        ((S040Configurazione.Forms.wndZonaDispositivo)this.Parent).Close();
    }

    /// <summary>
    /// wnd is true when the window itself is closing, so the parent is not closed a second time.
    /// The parent must be a wndZonaDispositivo or the cast throws.
    /// </summary>
    public bool Chiudi(bool wnd)
    {
      chiudiSenzaConferma = false;
      if (ControllaSalvataggio())
      {
        // Restores the snapshot unless a save replaced vecchiaLinea with the edited line.
        linea = vecchiaLinea;
        scheda.SetLine(linea);
        if (!wnd)
        {
          this.chiudiSenzaConferma = true;
          ((S040Configurazione.Forms.wndZonaDispositivo)this.Parent).Close();
        }
        return true;
      }
      else
        return false;
    }

    private void btnAnnulla_Click(object sender, RoutedEventArgs e)
    {
      Chiudi(false);
    }

    public bool ControllaSalvataggio()
    {
      if (unsaved)
      {
        // Yes saves and succeeds only if the save works; No discards the edits and allows closing;
        // Cancel keeps the control open.
        switch (MessageBox.Show(FindResource("ucZonaDispositivo.avvSalva").ToString(), App.App_Name, MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
        {
          case MessageBoxResult.Cancel:
            return false;
          case MessageBoxResult.Yes:
            return SetDevicesZone();
          default:
            return true;
        }
      }
      return true;
    }
  }
}
