using JALREVAN.Rest.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JALREVAN.Rest.Services
{
    public class UserService
    {
        /// <summary>
        /// The user with that card, or a User whose name is null when no user has it.
        /// </summary>
        public User GetUser(string Card)
        {
            return RestClient.Get<List<User>>("users?tarjeta=" + Uri.EscapeDataString(Card)).FirstOrDefault() ?? new User();
        }
    }
}
