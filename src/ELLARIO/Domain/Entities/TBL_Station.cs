/*
 * Station row holding an id, a name, a type text and an ArtworkOrder number.
 */
namespace ELLARIO.Domain.Entities
{
    /// <summary>
    /// 站别
    /// </summary>
    public class TBL_Station
    {
        public int StationID { get; set; }
        public string StationName { get; set; }
        public string StationType { get; set; }
        public int ArtworkOrder { get; set; }
    }
}
