namespace ralsaRa.Model
{
    public class TbClientes
    {
    }
}
