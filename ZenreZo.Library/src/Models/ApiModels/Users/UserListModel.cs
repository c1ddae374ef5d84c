/*
 * Carries a partner user with login details, a phone-confirmation flag and role keys as plain
 * strings, which nothing here checks against RoleEnums.
 */
using System.Collections.Generic;

namespace ZenreZo.Library.Models.ApiModels.Users
{
    /// <summary>
    /// Partner user with the role keys.
    /// </summary>
    public class UserListModel
    {
        public string Id { get; set; } = "";
        public int Number { get; set; }
        public string Name { get; set; } = "";
        public string Phone { get; set; } = "";
        public string Password { get; set; } = "";
        public bool IsPhoneConfirmed { get; set; }
        public List<string> Roles { get; set; } = new List<string>();
    }
}
