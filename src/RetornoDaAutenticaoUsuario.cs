namespace ralsaRa.Model
{
    public class RetornoDaAutenticaoUsuario
    {
    }
}
