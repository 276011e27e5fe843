using DORDAVIO.Clases;
using DORDAVIO.Model;
using DORDAVIO.Services;
using GalaSoft.MvvmLight.Command;
using Plugin.Connectivity;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace DORDAVIO.ViewModel
{
    public class PQRViewModel : INotifyPropertyChanged
    {
        #region Atributos
        ApiService apiService;

        MessagingService messageService;

        #endregion

        #region Propiedades
        public event PropertyChangedEventHandler PropertyChanged;

        ObservableCollection<TipoIdentificacion> _TiposIdentificacion;

        PQRRadicada2 _PQRConsultada;

        bool isRun;

        bool _IsVisibleFormu;

        bool _IsVisibleLblDescargar;

        string _Radicado;

        string _DocumentoIdentificacion;

        TipoIdentificacion _tipoIdentificacionSeleccionado;

        #endregion

        #region Constructor
        public PQRViewModel()
        {
            this.apiService = new ApiService();
            this.messageService = new MessagingService();
            // Created before GetTipoDocumentos runs, so the types are added to this collection,
            // which the picker binds to.
            TiposIdentificacion = new ObservableCollection<TipoIdentificacion>();

            // The result form stays hidden until a query returns a record.
            IsVisibleFormu = false;

            //Obtener tipos de Documento
            GetTipoDocumentos();

        }
        #endregion

        #region Atributos

        public ObservableCollection<TipoIdentificacion> TiposIdentificacion
        {
            get
            {
                return _TiposIdentificacion;
            }
            set
            {
                if (_TiposIdentificacion != value)
                {

                    _TiposIdentificacion = value;

                }
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("TiposIdentificacion"));
                }
            }
        }

        public PQRRadicada2 PQRConsultada
        {
            get
            {
                return _PQRConsultada;
            }
            set
            {
                if (_PQRConsultada != value)
                {

                    _PQRConsultada = value;

                }
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("PQRConsultada"));
                }
            }
        }

        /// <summary>
        /// PropertyChanged is raised on every set, even when the value is unchanged.
        /// </summary>
        public bool IsRunning
        {
            get { return isRun; }
            set
            {
                if (isRun != value)
                {

                    isRun = value;

                }
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsRunning"));
                }

            }
        }

        public bool IsVisibleFormu
        {
            get { return _IsVisibleFormu; }
            set
            {
                if (_IsVisibleFormu != value)
                {

                    _IsVisibleFormu = value;

                }
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsVisibleFormu"));
                }

            }
        }

        public bool IsVisibleLblDescargar
        {
            get { return _IsVisibleLblDescargar; }
            set
            {
                if (_IsVisibleLblDescargar != value)
                {

                    _IsVisibleLblDescargar = value;

                }
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsVisibleLblDescargar"));
                }

            }
        }

        public string Radicado
        {
            get
            {
                return _Radicado;
            }
            set
            {
                if (_Radicado != value)
                {

                    _Radicado = value;

                }
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Radicado"));
                }
            }
        }

        public string DocumentoIdentificacion
        {
            get
            {
                return _DocumentoIdentificacion;
            }
            set
            {
                if (_DocumentoIdentificacion != value)
                {

                    _DocumentoIdentificacion = value;

                }
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("DocumentoIdentificacion"));
                }
            }
        }

        public TipoIdentificacion TipoIdentificacionSeleccionado
        {
            get
            {
                return _tipoIdentificacionSeleccionado;
            }
            set
            {
                if (_tipoIdentificacionSeleccionado != value)
                {

                    _tipoIdentificacionSeleccionado = value;

                }
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("TipoIdentificacionSeleccionado"));
                }
            }
        }




        #endregion
        #region Metodos
        public async void GetTipoDocumentos()
        {
            IsRunning = true;

            var TipoIdentificacionLista = await apiService.GetTiposIdentificacion();

            IsRunning = false;

            TiposIdentificacion.Add(new TipoIdentificacion
            {
                cd_TipoIdentificacion = "Todos",
                ds_TipoIdentificacion = "Todos",
                id_TipoIdentificacion = -1,
                nm_TipoIdentificacion = "Todos"                
            });

            foreach (var tipoIdentificacion in TipoIdentificacionLista)
            {
                TiposIdentificacion.Add(tipoIdentificacion);
            }
        }

        #endregion Metodos

        #region Comandos
        public ICommand ConsultarPQRCommand
        {
            get
            {
                return new RelayCommand(this.ConsultarPQR);
            }

        }

        /// <summary>
        /// The view passes the attachment path as the command parameter.
        /// </summary>
        public ICommand DescargarAdjuntoCommand { get { return new RelayCommand<string>(this.DescargarAdjunto); } }

        /// <summary>
        /// The path must be an absolute URI, or the Uri constructor throws before anything opens;
        /// Device.OpenUri hands it to the platform's default handler.
        /// </summary>
        private void DescargarAdjunto(string cd_RutaContenedorAzure)
        {
            Device.OpenUri(new Uri(cd_RutaContenedorAzure));
        }

        /// <summary>
        /// Checks run in a fixed order: connectivity, type, document number, then radicado. The
        /// first one that fails shows its message and returns before IsRunning is set.
        /// </summary>
        private async void ConsultarPQR()
        {

            //Verificar si hay conexión a internet
            if (!CrossConnectivity.Current.IsConnected)
            {
                await this.messageService.ShowMessage("Conectividad", "Verifique su conexión a internet.");
                return;
            }

            if (TipoIdentificacionSeleccionado == null)
            {
                await this.messageService.ShowMessage("Consulta de PQR", "El campo tipo identificación es requerido.");
                return;
            }

            // Only null or empty is rejected; any other text, whitespace included, goes on to the
            // API.
            if (DocumentoIdentificacion == null || DocumentoIdentificacion == "")
            {
                await this.messageService.ShowMessage("Consulta de PQR", "El campo N° identificación es requerido.");
                return;
            }

            if (Radicado == null || Radicado == "")
            {
                await this.messageService.ShowMessage("Consulta de PQR", "El Campo N° radicado PQR es requerido.");
                return;
            }

            IsRunning = true;

            PQRConsultada = new PQRRadicada2();

            PQRConsultada = await apiService.GetPQR(Radicado, DocumentoIdentificacion, TipoIdentificacionSeleccionado.id_TipoIdentificacion);

            // A null result counts as no match and hides the form; any record shows it.
            if (PQRConsultada != null)
            {
                IsVisibleFormu = true;
                // The download label appears only when the record carries a non-empty container
                // path, which DescargarAdjunto then opens.
                if (!string.IsNullOrEmpty(PQRConsultada.cd_RutaContenedorAzure))
                {
                    IsVisibleLblDescargar = true;
                }
                else
                {
                    IsVisibleLblDescargar = false;
                }

            }
            else
            {
                IsVisibleFormu = false;

                await this.messageService.ShowMessage("Consulta de PQR", "Los datos ingresados no generaron resultado.");
            }

            // Cleared after the no-result message call completes, so the busy flag stays on until
            // then.
            IsRunning = false;

        }

        #endregion
    }
}
