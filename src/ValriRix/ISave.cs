using System;

namespace ValriRix
{
    /// <summary>
    /// Platform save backend; results come back through callbacks, so implementations may complete
    /// asynchronously.
    /// </summary>
    public abstract class ISave
    {
        //Inicialización (funcionando en PC)
        public abstract void Initialize(Action<bool> on_initialized);

        //Carga del archivo de guardado
        public abstract void LoadFile(Action<object> on_loaded);

        //Guardado de archivo de guardado
        public abstract void SaveFile(object data);

        public abstract void DeleteData();
    }
}
