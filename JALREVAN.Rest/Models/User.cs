/*
 * A users row; UserService gives an empty User when no user has the card.
 */
namespace JALREVAN.Rest.Models
{
    public class User
    {
        public string name { get; set; }
        public int Recolector { get; set; }
    }
}
