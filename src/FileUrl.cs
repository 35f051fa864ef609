/*
 * Two strings only; DateExpiration is kept as text, not as a DateTime.
 */
namespace ralsaRa.Model
{
    public class FileUrl
    {
        public string URL { get; set; }
        public string DateExpiration { get; set; }
    }
}
