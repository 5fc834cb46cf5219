/*
 * Reads user accounts from the storage controller and checks whether a user holds a set of
 * capabilities. CheckUserCapabilities calls GetUserCapabilities, which calls GetUser. Each check
 * therefore costs one verbose user-list request, except for root.
 */
using System.Collections.Generic;
using System.Linq;
using NetApp.Ontapi;
using NetApp.Ontapi.Filer.Useradmin;

namespace ValriVik.ClusterResource.Zapi
{
    /// <summary>
    /// The ONTAPI API for user and role administration.
    /// </summary>
    public class UseradminApi : IUseradminApi
    {
        IStorageController _controller;

        public UseradminApi(IStorageController controller)
        {
            _controller = controller;
        }

        public IList<UseradminUserInfo> GetUsers()
        {
            var request = new UseradminUserList()
            {
                Verbose = true,
            };

            var result = _controller.Invoke<UseradminUserListResult>(request);
            return result.UseradminUsers;
        }

        public UseradminUserInfo GetUser(string username)
        {
            var request = new UseradminUserList()
            {
                UserName = username,
                Verbose = true,
            };

            var result = _controller.Invoke<UseradminUserListResult>(request);

            // Narrowing to the named user is left to the controller; the first returned entry is
            // taken, or null when the list is empty.
            return result.UseradminUsers.FirstOrDefault();
        }

        public IList<string> CheckUserCapabilities(string username, IList<string> requestedCapabilities)
        {
            var missing = new List<string>();

            // The name is compared to "root" in lowercase, so "Root" also returns an empty missing
            // list without any request being sent.
            if (username.ToLower() == "root")
                return missing;

            var userCaps = GetUserCapabilities(username);
            foreach (var requestedCap in requestedCapabilities)
            {
                // A granted capability covers a request when the lowercased request starts with it
                // after trailing asterisks are trimmed. For example, "api-*" covers
                // "api-volume-list-info", and a lone "*" trims to "" and covers everything.
                var possible = userCaps.Where(cap => requestedCap.ToLower().StartsWith(cap.ToLower().TrimEnd('*')));
                if (possible.Count() == 0)
                {
                    missing.Add(requestedCap);
                }
            }

            return missing;
        }

        public IList<string> GetUserCapabilities(string username)
        {
            var user = GetUser(username);

            if (user == null)
            {
                // An unknown user has no capabilities, so CheckUserCapabilities then reports every
                // requested capability as missing.
                return new string[] { };
            }

            return user.AllowedCapabilities.Select(ac => ac.Name).ToList();
        }
    }
}
