/*
 * Plain container that Newtonsoft fills from a license record, mapping each JSON key to a string
 * property. Without an opt-in attribute, every public property is both read and written. Day
 * counts and timestamps stay as the server's text; nothing here parses or checks them, so callers
 * must convert them before doing date arithmetic.
 */
using Newtonsoft.Json;

namespace MelveNex.Core.Data.RemoteContent
{
    public class LicenseItem
    {
        [JsonProperty("firstLetter")]
        public string FirstLetter { get; set; }
        // Will be edited by Newtonsoft.Json
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("license_type")]
        public string LicenseType { get; set; }
        [JsonProperty("valid_for_days")]
        public string ValidForDays { get; set; }
        [JsonProperty("associated_user_id")]
        public string AssociatedUserId { get; set; }
        [JsonProperty("activation_ts")]
        public string ActivationTs { get; set; }
        [JsonProperty("expiration_ts")]
        public string ExpirationTs { get; set; }
        [JsonProperty("subscription_user_id")]
        public string SubscriptionUserId { get; set; }
        [JsonProperty("checkout_id")]
        public string CheckoutId { get; set; }
        [JsonProperty("license_to_organization")]
        public string LicenseToOrganization { get; set; }
        [JsonProperty("license_to_individual")]
        public string LicenseToIndividual { get; set; }
    }
}
