namespace ralsaRa.Model
{
    public class Usuario
    {
    }
}
