/*
 * Holds a busy flag that starts true and is switched through Apagar. GetInstance creates one
 * shared instance on its first call and returns that same instance afterwards.
 */
using DORDAVIO.Clases;
using DORDAVIO.Model;
using DORDAVIO.Services;
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;

namespace DORDAVIO.ViewModel
{
    public class PagosViewModel : INotifyPropertyChanged
    {

        #region atributos

        private bool isRunning;

        public event PropertyChangedEventHandler PropertyChanged;

        private static PagosViewModel instance;


        #endregion

        #region propiedades

        public bool IsRunning
        {
            get { return isRunning; }
            set {
                isRunning = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsRunning"));
                }
            }
        }

        #endregion propiedades


        public PagosViewModel()
        {
            IsRunning = true;
        }

        /// <summary>
        /// Sets IsRunning to the argument, which raises PropertyChanged each time, and returns the
        /// value just stored.
        /// </summary>
        public bool Apagar(bool apagar)
        {
            IsRunning = apagar;
            return IsRunning;
        }

        /// <summary>
        /// The shared instance sits in a static field; the first call creates it with IsRunning
        /// already true.
        /// </summary>
        public static PagosViewModel GetInstance()
        {
            if (instance == null)
            {
                instance = new PagosViewModel();
            }

            return instance;
        }

    }
}
