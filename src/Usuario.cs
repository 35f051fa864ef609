/*
 * Two strings, Login and Senha, both null until assigned.
 */
namespace ralsaRa.Model
{
    public class Usuario
    {
        public string Login { get; set; }
        public string Senha { get; set; }
    }
}
