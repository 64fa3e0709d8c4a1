/*
 * The config row, which ConfigService reads as the list's first and PUTs back by ID.
 */
namespace JALREVAN.Rest.Models
{
    public class Config
    {
        public int ID { get; set; }
        public int EnvasesDepositados { get; set; }
        public int Suspender { get; set; }
    }
}
