/*
 * Account data stored as the token: protected Name and Password plus a map from server uri to
 * server id, serialized to JSON.
 */
using System;
using System.Collections.Generic;
using Quanotra.Account.Model;

namespace Quanotra.Account.Libcreact
{
    public class Account : IAccount {
        public Account(string name, string password, Dictionary<string, Guid> guidTokens)
        {
            Name = name;
            Password = password;
            ServerIds = guidTokens;
        }

        public string Name { get; }

        public string Password { get; }

        public Dictionary<string, Guid> ServerIds { get; set; }
    }
}
