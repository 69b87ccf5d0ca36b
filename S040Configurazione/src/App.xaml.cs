/*
 * Handles startup arguments, switches the localized resource dictionary and thread cultures at run
 * time, and makes a left click on an editable DataGrid cell select that cell or its row at once.
 * Startup looks for a "/u=" argument, launches the Windows Installer removal of the given product
 * code and then closes the app. The click handler uses FindVisualParent to climb from the cell to
 * its grid and row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Globalization;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Diagnostics;

namespace S040Configurazione
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Application name used as the caption of message boxes.
        /// </summary>
        public static string App_Name = "DF48-SWP";
        /// <summary>
        /// Shared logger; callers pass the class name, the method name, a message and the exception
        /// to WriteLog.
        /// </summary>
        public static IxriTo.DALNONIXLog log = new IxriTo.DALNONIXLog();

        /// <summary>
        /// For "/U={guid}" the text before the first '=' is lowercased, so "/u" matches, and the
        /// text after the last '=' is taken as the code. A valid GUID runs msiexec /x with the code
        /// in braced "B" form. The app shuts down whether or not the GUID parses.
        /// </summary>
        private void App_Startup(object sender, StartupEventArgs e)
        {
            for (int i = 0; i != e.Args.Length; ++i)
            {
                if (e.Args[i].Split('=')[0].ToLower() == "/u")
                {
                    string productCode = e.Args[i].Split('=').Last();
                    Guid code;
                    if (Guid.TryParse(productCode, out code))
                    {
                        string system = Environment.GetFolderPath(Environment.SpecialFolder.System);
                        var ps = new ProcessStartInfo(system + @"\msiexec.exe", "/x " + code.ToString("B"));
                        Process.Start(ps);
                    }
                    Current.Shutdown();
                }
            }

        }

        /// <summary>
        /// Starts at the element itself, so asking a cell for DataGridCell returns the cell.
        /// Returns null when the chain ends or a parent is not a UIElement.
        /// </summary>
        private static T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            UIElement parent = element;
            while (parent != null)
            {
                T correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }

                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return null;
        }

        /// <summary>
        /// Example: "it-IT" looks for a merged dictionary whose source is exactly
        /// "Resources\Resources.it-IT.xaml", then falls back to "Resources.xaml". If neither is
        /// merged, only the thread cultures change.
        /// </summary>
        public static void SelectCulture(string culture)
        {
            // List all MergedDictionaries into a list.
            var dictionaryList = new List<ResourceDictionary>();
            foreach (ResourceDictionary dictionary in Current.Resources.MergedDictionaries)
            {
                dictionaryList.Add(dictionary);
            }
            // We want the default resources only.
            string requestedCulture = string.Format("Resources\\Resources.{0}.xaml", culture);
            var resourceDictionary = dictionaryList.FirstOrDefault(d => d.Source.OriginalString == requestedCulture);
            if (resourceDictionary == null)
            {
                // If we have not found a resource then we will fall back to the minimal resources.
                requestedCulture = @"Resources.xaml";
                resourceDictionary = dictionaryList.FirstOrDefault(d => d.Source.OriginalString == requestedCulture);
            }
            // If we have found the resource then load it.
            if (resourceDictionary != null)
            {
                // Make sure the last thing to load is the default.
                Current.Resources.MergedDictionaries.Remove(resourceDictionary);
                // Moving the dictionary to the end makes its keys win, since later merged
                // dictionaries take precedence in WPF resource lookups.
                Current.Resources.MergedDictionaries.Add(resourceDictionary);
            }
            // Inform the threads of the new culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(culture);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
        }

        /// <summary>
        /// Cells being edited or read-only are left alone. Otherwise the cell takes focus, and the
        /// grid's SelectionUnit decides whether the cell or its whole row is selected. Because this
        /// is a Preview event, it runs before the grid's own handling of the click.
        /// </summary>
        public void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            DataGridCell cell = sender as DataGridCell;
            if (cell != null && !cell.IsEditing && !cell.IsReadOnly)
            {
                if (!cell.IsFocused)
                {
                    cell.Focus();
                }
                DataGrid dataGrid = FindVisualParent<DataGrid>(cell);
                if (dataGrid != null)
                {
                    if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
                    {
                        if (!cell.IsSelected)
                            cell.IsSelected = true;
                    }
                    else
                    {
                        DataGridRow row = FindVisualParent<DataGridRow>(cell);
                        if (row != null && !row.IsSelected)
                        {
                            row.IsSelected = true;
                        }
                    }
                }
            }
        }
    }
}
