/*
 * Loads the visit history for a list page: LoadItemsCommand reloads every Visita row from the
 * SQLite file at App.DatabaseLocation into an ObservableCollection that bound views observe.
 */
using System;
using System.Diagnostics;

using Xamarin.Forms;

using InfoGeoApp.Models;
using InfoGeoApp.Views;
using System.Collections.ObjectModel;
using SQLite;

namespace InfoGeoApp.ViewModels
{
    public class ItemsViewModel : BaseViewModel
    {
        public ObservableCollection<Visita> Visitas { get; set; }
        public Command LoadItemsCommand { get; set; }

        public ItemsViewModel()
        {
            Title = "Histórico";
            Visitas = new ObservableCollection<Visita>();
            LoadItemsCommand = new Command(() => ExecuteLoadItemsCommand());

        }

        void ExecuteLoadItemsCommand()
        {
            // IsBusy guards against re-entry, so a refresh requested while one is running is
            // dropped; the finally block resets it even when the read fails.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Visitas.Clear();
                // A connection is opened for each load and disposed by the using block once the
                // rows are copied.
                using (var conn = new SQLiteConnection(App.DatabaseLocation))
                {
                    foreach (var item in conn.Table<Visita>())
                    {
                        Visitas.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
