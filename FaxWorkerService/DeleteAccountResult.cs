/*
 * Carries the data returned after deleting an account: a quota and the user's details, as
 * serialized members.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;


namespace FaxWorkerService
{
    public class DeleteAccountResult
    {
        [JsonProperty("Quota")]
        [DataMember(Name = "Quota")]
        public Quota Quota;

        [JsonProperty("UserDetails")]
        [DataMember(Name = "UserDetails")]
        public GetUserResult UserDetails;
    }
}
