/*
 * Gets a maquinas row by ID; UpdateMaquina PUTs the whole object to the row its ID names.
 */
using JALREVAN.Rest.Models;

namespace JALREVAN.Rest.Services
{
    public class MaquinaService
    {
        public Maquina GetMaquina(int ID)
        {
            return RestClient.Get<Maquina>("maquinas/" + ID);
        }

        public void UpdateMaquina(Maquina Maquina)
        {
            RestClient.Send("PUT", "maquinas/" + Maquina.ID, Maquina);
        }
    }
}
