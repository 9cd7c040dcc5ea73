/*
 * Keeps the login form's matricula in step with stored settings: the constructor loads the last
 * saved value, and every assignment writes straight back to Settings.
 */
using InfoGeoApp.Utils;
using InfoGeoApp.Views;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace InfoGeoApp.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private String matricula;

        public string Matricula
        {
            get => matricula;
            set
            {
                matricula = value;
                Settings.LastUsedMatricula = value;
            }
        }

        public LoginViewModel()
        {
            Matricula = Settings.LastUsedMatricula;
        }
    }
}
