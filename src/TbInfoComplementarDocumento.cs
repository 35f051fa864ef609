/*
 * Empty class with no members; its instances carry no data.
 */
namespace ralsaRa.Model
{
    public class TbInfoComplementarDocumento
    {
    }
}
