/*
 * Exposes one IsRunning flag for binding. Its setter stores the value and raises PropertyChanged
 * on every assignment, even when the value is unchanged, so bound views always refresh.
 */
using System.ComponentModel;

namespace DORDAVIO.ViewModel
{
    public class BancoViewModel:INotifyPropertyChanged
    {

        bool isRun;


        public BancoViewModel()
        {

        }


        public event PropertyChangedEventHandler PropertyChanged;


        public bool IsRunning
        {
            get { return isRun; }
            set
            {
                if (isRun != value)
                {
                    isRun = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRunning)));
            }
        }


    }
}
