/*
 * Immutable snapshot of a user's ids, name and certificate description, written by
 * EbicsUser.Export and read back by the EbicsUser constructor, which also needs the password.
 */
namespace Quanotra.Ebics.Core.Client
{
    public sealed class UserParams
    {
        public UserParams(string userId, string partnerId, string name, string description)
        {
            UserId = userId;
            PartnerId = partnerId;
            Name = name;
            Description = description;
        }

        public string UserId { get; }
        public string PartnerId { get; }
        public string Name { get; }
        public string Description { get; }
    }
}
