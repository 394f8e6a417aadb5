/*
 * Describes a signed-in user for AccountManager.SaveToken(IUser, string): ServerId is stored under
 * the given uri, and Identity.UserLogin selects the per-user token file.
 */
using System;
using Quanotra.Account.Model;

namespace Quanotra.Account.Libcreact
{
    public class User : IUser
    {
        public User(Guid serverId, Identity identity)
        {
            ServerId = serverId;
            Identity = identity;
        }

        public Guid ServerId { get; }

        public Identity Identity { get; }
    }

    public class Identity
    {
        public Identity(string userLogin, Contact contact)
        {
            UserLogin = userLogin;
            Contact = contact;
        }

        public string UserLogin { get; }

        public Contact Contact { get; }
    }

    public class Contact
    {
        public Contact(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
    }
}
