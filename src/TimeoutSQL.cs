namespace ralsaRa.Model
{
    #region EnumHandling
    //timeout parametrizado de consultas no banco
    public enum TimeoutSQL
    {
        /// <summary>
        /// Explicit value, so adding or reordering members never changes it.
        /// </summary>
        t7 = 420
    }

    #endregion
}
