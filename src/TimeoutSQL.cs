namespace ralsaRa.Model
{
    #region EnumHondling
    //timeout parametrizado de consultas no banco
    public enum TimeoutSQL
    {
        t7 = 420
    }

    #endregion
}
