/*
 * Lets the user assign a line's sensors and modules to one zone by moving them between paired list
 * boxes, then writes the result back to the line and the zone. Once the fields linea, zona and
 * scheda are set, apriZona takes a copy of the line and fills the lists. The move buttons only
 * shift ListBoxItems between the zone list and the no-zone list, keep each list ordered by the
 * number in Tag, and mark the control unsaved. SetSensorsAndModulesZone is the only step that
 * changes the line's sensor and module objects. Closing goes through Chiudi, which asks about
 * unsaved moves, hands the line to scheda and closes the parent wndZona window.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using S040Configurazione.Classi;

namespace S040Configurazione.UserControls
{
    /// <summary>
    /// Logica di interazione per ucZona.xaml
    /// </summary>
    public partial class ucZona : UserControl, Classi.ITabbedMDI
    {
        /// <summary>
        /// Reset to false at the start of every Chiudi call and set to true only just before Chiudi
        /// itself closes the parent window.
        /// </summary>
        public bool chiudiSenzaConferma;
        public LineaS442 linea;
        public SchedaS442 scheda;
        /// <summary>
        /// Set by any move between lists and cleared by a successful save; while true,
        /// ControllaSalvataggio asks the user before a close goes ahead.
        /// </summary>
        bool unsaved;
        /// <summary>
        /// Line handed back to scheda on close: the copy made in apriZona, or linea itself once a
        /// save has succeeded.
        /// </summary>
        LineaS442 vecchiaLinea;
        public Zona zona;

        public ucZona()
        {
            InitializeComponent();
        }

        #region ITabbedMDI Members

        public event Classi.delClosed CloseInitiated;

        public string UniqueTabName
        {
            get { return "tbModuli"; }
        }



        public string Title
        {
            get { return this.FindResource("Moduli").ToString(); }
        }

        public string ImageSource
        {
            get { return ""; }
        }

        /// <summary>
        /// The confermato argument is not used; a true result from Chiudi(false) means the parent
        /// window has already been closed.
        /// </summary>
        public bool CanClose(bool confermato)
        {
            return Chiudi(false);
        }

        public void RefreshControl()
        {
        }

        #endregion

        #region IMainPage Members

        public void Stampa()
        {
        }

        #endregion IMainPage Members

        public void apriZona()
        {
            try
            {
                // The copy is taken before any edit, so that Chiudi can hand back the line as it
                // was when the zone was opened if nothing is saved.
                vecchiaLinea = ObjectCopier.Clone<LineaS442>(linea);

                lblNomeZona.Content = this.FindResource("Zona") + " " + zona.sTitolazione;

                GetSensorsAndModulesZone();

                // The label text comes from a resource key built from the enum's integer value,
                // e.g. a TZona value of 2 reads the resource "TZona2".
                lblTipo.Content = this.FindResource("TZona" + (int)zona.TZona).ToString();

            }
            catch (Exception e)
            {
                App.log.WriteLog(GetType().Name ,"apriZona" , "Errore nell'apertura della zona", e);
            }
        }

        public void GetSensorsAndModulesZone()
        {
            try
            {
                var item = new ListBoxItem();

                lbSensoriZona.Items.Clear();
                // Sensors of type NA are skipped. Those with this zone's number go to the zone
                // list, those with NumZona 0 go to the free list, and sensors of any other zone
                // appear in neither. Tag holds the sensor number as an int, which the save and the
                // sorted insert cast back.
                foreach (var sensore in linea.Sensori.Where(sensore => sensore.TSensore != TipoSensore.NA))
                {
                    if (sensore.NumZona == zona.NumZona)
                    {
                        item = new ListBoxItem();
                        item.Content = sensore.NumSensore + " - " + this.FindResource("TSensore" + (int)sensore.TSensore);
                        item.Tag = sensore.NumSensore;
                        lbSensoriZona.Items.Add(item);
                    }
                    else if (sensore.NumZona == 0)
                    {
                        item = new ListBoxItem();
                        item.Content = sensore.NumSensore + " - " + this.FindResource("TSensore" + (int)sensore.TSensore);
                        item.Tag = sensore.NumSensore;
                        lbSensoriNoZona.Items.Add(item);
                    }
                }

                lbModuliZona.Items.Clear();
                // Same split for modules: TModulo NA is skipped, and modules of other zones are
                // not listed.
                foreach (var modulo in linea.Moduli.Where(modulo => modulo.TModulo != TipoModulo.NA))
                {
                    if (modulo.NumZona == zona.NumZona)
                    {
                        item = new ListBoxItem();
                        item.Content = modulo.NumModulo + " - " + this.FindResource("TModulo" + (int)modulo.TModulo);
                        item.Tag = modulo.NumModulo;
                        lbModuliZona.Items.Add(item);
                    }
                    else if (modulo.NumZona == 0)
                    {
                        item = new ListBoxItem();
                        item.Content = modulo.NumModulo + " - " + this.FindResource("TModulo" + (int)modulo.TModulo);
                        item.Tag = modulo.NumModulo;
                        lbModuliNoZona.Items.Add(item);
                    }
                }

            }
            catch (Exception e)
            {
                App.log.WriteLog(GetType().Name, "GetSensorsAndModulesZone", "Errore nel caricamento dei sensori e moduli della zona", e);
            }

        }
        
        /// <summary>
        /// Returns false after logging if any step throws; objects already processed before the
        /// exception keep their new NumZona, and unsaved stays true.
        /// </summary>
        public bool SetSensorsAndModulesZone()
        {
            try
            {
                // sensori zona
                Sensore sensore;
                // zona.Sensori is rebuilt from scratch, so its order follows the zone list, which
                // is kept sorted by sensor number.
                zona.Sensori.Clear();
                foreach (ListBoxItem item in lbSensoriZona.Items)
                {
                    sensore = linea.GetSensorFromNum((int)item.Tag);
                    sensore.NumZona = zona.NumZona;
                    zona.Sensori.Add(sensore.NumSensore);
                }

                // sensori ex zona
                foreach (ListBoxItem item in lbSensoriNoZona.Items)
                {
                    // Every sensor in the free list gets NumZona 0, whether or not it belonged to
                    // this zone before.
                    sensore = linea.GetSensorFromNum((int)item.Tag);
                    sensore.NumZona = 0;
                }


                // moduli zona
                Modulo modulo;
                zona.Moduli.Clear();
                foreach (ListBoxItem item in lbModuliZona.Items)
                {
                    modulo = linea.GetModuleFromNum((int)item.Tag);
                    modulo.NumZona = zona.NumZona;
                    zona.Moduli.Add(modulo.NumModulo);
                }

                // moduli ex zona
                foreach (ListBoxItem item in lbModuliNoZona.Items)
                {
                    modulo = linea.GetModuleFromNum((int)item.Tag);
                    modulo.NumZona = 0;
                }


                unsaved = false;

                // From here vecchiaLinea and linea are the same object, so a later Chiudi keeps
                // the saved assignments instead of restoring the copy.
                vecchiaLinea = linea;

                return true;
            }
            catch (Exception e)
            {
                App.log.WriteLog(GetType().Name, "SetSensorsAndModulesZone", "Errore nel salvataggio dei sensori e moduli della zona", e);
                return false;
            }


        }
        
        /// <summary>
        /// Returns the index at which a Tag value obj fits in a list sorted by ascending int Tag.
        /// Example with tags [2,5,9]: obj 7 gives 2, obj 1 gives 0, obj 12 gives 3. An obj equal to
        /// an existing tag, such as 5, matches neither test and ends up at the end (3). It returns
        /// 0 on error.
        /// </summary>
        private int GetIndexListBox(ListBox lb, int obj)
        {
            try
            {
                ListBoxItem item1, item2;

                for (int i = 0; i < lb.Items.Count; i++)
                {
                    // With one item the choice is only before or after it: for tag 5, obj 7 gives
                    // 1 and obj 3 gives 0.
                    if (lb.Items.Count == 1)
                    {
                        item1 = (ListBoxItem)lb.Items[i];
                        if (obj > (int)item1.Tag) return 1;
                        return 0;
                    }

                    // Reached on the last item when no earlier pair enclosed obj, so obj is
                    // appended.
                    if (i + 1 >= lb.Items.Count) return lb.Items.Count;

                    item1 = (ListBoxItem)lb.Items[i];
                    item2 = (ListBoxItem)lb.Items[i + 1];

                    if (obj > (int)item1.Tag && obj < (int)item2.Tag)
                    {
                        return i + 1;
                    }
                    // Catches obj smaller than the first tag, so it goes in front.
                    if (obj < (int)item1.Tag && obj < (int)item2.Tag)
                        return i;
                }

                // Reached only for an empty list, where index 0 is the only valid position.
                return 0;

            }
            catch (Exception e)
            {
                App.log.WriteLog(GetType().Name, "GetIndexListBox", "Errore: obj: "+obj+" listBox: "+lb.Name, e);
                return 0;
            }
        }
    
        private void SpostaDaListBox(ListBox from, ListBox to)
        {
            try
            {
                ListBoxItem item = (ListBoxItem)from.SelectedItem;
                if (item != null)
                {
                    // A ListBoxItem is a WPF element with a single logical parent, so it must
                    // leave the source list before it can be inserted into the target.
                    from.Items.Remove(from.SelectedItem);
                    to.Items.Insert(GetIndexListBox(to, (int)item.Tag), item);
                }
                
                // Set even when nothing was selected, so the next close will still ask whether to
                // save.
                unsaved = true;
            }
            
            catch (Exception e)
            {
                App.log.WriteLog(GetType().Name, "SpostaDaListBox", "Errore: from: " + from.Name + " to: " + to.Name, e);
            }
        }
    
        private void SpostaTuttoDaListBox(ListBox from, ListBox to)
        {
            try
            {
                int newIndex = 0;
                int n = from.Items.Count;
                ListBoxItem item;
                // The loop walks backwards so that removing item i does not shift the items still
                // to be visited.
                for (int i = n - 1; i >= 0; i--)
                {
                    item = (ListBoxItem)from.Items[i];
                    from.Items.Remove(from.Items[i]);
                    // Each item is placed by its Tag, so the target stays sorted whatever order
                    // the items arrive in.
                    newIndex = GetIndexListBox(to, (int)item.Tag);
                    
                    to.Items.Insert(newIndex, item);
                }

                unsaved = true;
            }
            catch (Exception e)
            {
                App.log.WriteLog(GetType().Name, "SpostaTuttoDaListBox", "Errore: from: " + from.Name + " to: " + to.Name, e);
            }
        }
    
        private void btnSFromZone_Click(object sender, RoutedEventArgs e)
        {
            SpostaDaListBox(lbSensoriZona, lbSensoriNoZona);
        }

        private void btnSToZone_Click(object sender, RoutedEventArgs e)
        {
            SpostaDaListBox(lbSensoriNoZona, lbSensoriZona);
        }

        private void btnSAllFromZone_Click(object sender, RoutedEventArgs e)
        {
            SpostaTuttoDaListBox(lbSensoriZona, lbSensoriNoZona);
        }

        private void btnSAllToZone_Click(object sender, RoutedEventArgs e)
        {
            SpostaTuttoDaListBox(lbSensoriNoZona, lbSensoriZona);
        }

        private void btnMFromZone_Click(object sender, RoutedEventArgs e)
        {
            SpostaDaListBox(lbModuliZona, lbModuliNoZona);
        }

        private void btnMToZona_Click(object sender, RoutedEventArgs e)
        {
            SpostaDaListBox(lbModuliNoZona, lbModuliZona);
        }

        private void btnMAllFromZone_Click(object sender, RoutedEventArgs e)
        {
            SpostaTuttoDaListBox(lbModuliZona, lbModuliNoZona);
        }

        private void btnMAllToZone_Click(object sender, RoutedEventArgs e)
        {
            SpostaTuttoDaListBox(lbModuliNoZona, lbModuliZona);
        }

        /// <summary>
        /// The window closes only when the save succeeds; on failure the control stays open with
        /// its lists as they were.
        /// </summary>
        private void btnSalva_Click(object sender, RoutedEventArgs e)
        {
            if (SetSensorsAndModulesZone())
            {
                ((S040Configurazione.Forms.wndZona)this.Parent).Close();
            }
        }

        /// <summary>
        /// Returns false only when the user cancels. Otherwise the line in vecchiaLinea is given to
        /// scheda. When wnd is false, this method also closes the parent window; when wnd is true,
        /// the parent is left open.
        /// </summary>
        public bool Chiudi(bool wnd)
        {
            chiudiSenzaConferma = false;
            if (ControllaSalvataggio())
            {
                linea = vecchiaLinea;
                scheda.SetLine(linea);
                if (!wnd)
                {
                    chiudiSenzaConferma = true;
                    ((S040Configurazione.Forms.wndZona)this.Parent).Close();
                }
                 return true;
            }
            return false;
        }

        private void btnAnnulla_Click(object sender, RoutedEventArgs e)
        {
            Chiudi(false);
        }

        /// <summary>
        /// Returns true with no prompt when nothing is unsaved. Yes returns the save's result, No
        /// discards the moves and returns true, and Cancel returns false.
        /// </summary>
        public bool ControllaSalvataggio()
        {
            if (unsaved)
            {
                switch (MessageBox.Show(this.FindResource("ucZona.avvSalva").ToString(), App.App_Name, MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
                {
                    case MessageBoxResult.Cancel:
                        return false;
                    case MessageBoxResult.Yes:
                        return SetSensorsAndModulesZone();
                    case MessageBoxResult.No:
                        return true;
                }
            }
            // Also reached by any dialog result other than the three handled cases.
            return true;
        }

    }
    
}
