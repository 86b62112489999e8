/*
 * Data classes filled by serialization from the server token. The payload carries ids, names and a
 * UserRights tree of customer and experience identities, each with a role that lists right names.
 * All fields are private and exposed only through getters, so their values are set only by
 * deserialization. UserRights.HasRight answers a permission query by walking this tree.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC.Authorization
{
    /// <summary>
    /// Class that contains the fields serialized from the server token.
    /// </summary>
    public class TokenPayload
    {
        [SerializeField]
        private int id;

        [SerializeField]
        private int customerId;

        [SerializeField]
        private string deviceId;


        [SerializeField]
        private string userId;


        [SerializeField]
        private string firstName;

        [SerializeField]
        private string lastName;

        [SerializeField]
        private UserRights userRights;

        public int Id { get { return id; } }

        public int CustomerId { get { return customerId; } }

        public string DeviceId { get { return deviceId; } }

        public string UserId { get { return userId; } }

        public string FirstName { get { return firstName; } }

        public string LastName { get { return lastName; } }

        public UserRights UserRights { get { return userRights; } }

    }

    [System.Serializable]
    public class UserRights
    {
        [SerializeField]
        private bool isRoot;

        [SerializeField]
        private UserIdentity identities;

        public bool IsRoot { get { return isRoot; } }

        public UserIdentity Identities { get { return identities; } }

        /// <summary>
        /// Grants a right when the user is root. Otherwise it grants when any customer entry with
        /// customerId, or any experience entry with experienceId, lists the right; every entry
        /// sharing that id is checked. For example, a customer 7 role with rights ["read"] makes
        /// HasRight("read", 7, 0) true, but HasRight("read", 8, 0) is false unless experience 0
        /// grants it.
        /// </summary>
        public bool HasRight(string right, int customerId, int experienceId)
        {
            // check root first
            if (isRoot)
            {
                return true;
            }

            // When the user is not root, identities and both lists must be non-null, because they
            // are read without checks.
            var customerIdentities = identities.Customers;

            foreach (var identity in customerIdentities)
            {
                if (identity.Id == customerId)
                {
                    // List.Contains matches whole strings exactly and is case-sensitive, so "Read"
                    // does not match "read".
                    var hasRight = identity.Role.Rights.Contains(right);
                    if (hasRight)
                    {
                        return true;
                    }
                }
            }

            var experienceIdentities = identities.Experiences;
            foreach (var identity in experienceIdentities)
            {
                if (identity.Id == experienceId)
                {
                    var hasRight = identity.Role.Rights.Contains(right);
                    if (hasRight)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

    }

    [System.Serializable]
    public class UserIdentity
    {
        [SerializeField]
        private System.Collections.Generic.List<IdentityCustomer> customers;

        [SerializeField]
        private System.Collections.Generic.List<IdentityExperience> experiences;

        public System.Collections.Generic.List<IdentityCustomer> Customers { get { return customers; } }

        public System.Collections.Generic.List<IdentityExperience> Experiences { get { return experiences; } }

    }

    [System.Serializable]
    public class IdentityCustomer
    {
        [SerializeField]
        private int id;

        [SerializeField]
        private UserRole role;

        public int Id { get { return id; } }

        public UserRole Role { get { return role; } }


    }

    [System.Serializable]
    public class IdentityExperience
    {
        [SerializeField]
        private int id;

        [SerializeField]
        private UserRole role;

        public int Id { get { return id; } }

        public UserRole Role { get { return role; } }
    }

    [System.Serializable]
    public class UserRole
    {
        [SerializeField]
        private string name;

        [SerializeField]
        private System.Collections.Generic.List<string> rights;

        public string Name { get { return name; } }

        public System.Collections.Generic.List<string> Rights { get { return rights; } }
    }
}
