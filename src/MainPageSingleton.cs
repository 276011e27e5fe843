/*
 * Shares one holder of three page references through GetInstance, letting separate code set and
 * read the same page objects.
 */
using DORDAVIO.View;

namespace DORDAVIO
{
    public class MainPageSingleton
    {

        private static MainPageSingleton instance;

        public BoletinesPrensaPage _BoletinesPrensaPage { get; set; }
        public SuspensionServiciosPage _SuspensionServiciosPage { get; set; }
        public OtrasNoticiasPage _OtrasNoticiasPage { get; set; }
        public MainPageSingleton()
        {
            // Every construction replaces the shared instance, so GetInstance returns the most
            // recently created object.
            instance = this;     
        }        

        public static MainPageSingleton GetInstance()
        {
            if (instance == null)
            {
                instance = new MainPageSingleton();
            }
            return instance;
        }       

        
    }
}
