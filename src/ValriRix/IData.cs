namespace ValriRix
{
    /// <summary>
    /// Saveable data: IsDirty tells whether a save is needed, and Load gets back what was saved.
    /// </summary>
    public interface IData
    {
        /// <summary>
        /// return true if player has new or unsaved information that needen to be storage.
        /// </summary>
        /// <returns></returns>
        bool IsDirty();

        void Save(ISave saveManager);

        /// <summary>
        ///  Load de data.
        /// </summary>
        /// <param name="data">returned form  saveManager.Save(ISaveBy saver, object data) </param>
        void Load(object data);

        void Reset();
    }
}
