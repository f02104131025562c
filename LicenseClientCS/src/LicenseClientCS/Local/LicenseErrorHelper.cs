/*
 * Keeps a table that maps numeric license client error codes to a short name and a readable
 * description, and looks entries up by int or by EmumLicenseError value. The table is a set of
 * LicenseError objects that Initialize fills from the constructor. Every instance therefore starts
 * with the same entries, including the shared one handed out by GetInstance. The indexers return
 * the matching LicenseError or null. Message turns a code straight into display text and falls
 * back to a generic string for unknown codes. Codes 0–20 follow WebExceptionStatus, 100–505 mostly
 * HTTP statuses, and higher numbers licensing-service results.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LicenseClientCS.Local
{
    /// <summary>
    /// Not static: GetInstance supplies one shared instance, but the public constructor still lets
    /// code build separate copies, each with its own freshly filled table.
    /// </summary>
    class LicenseErrorHelper
    {
        /// <summary>
        /// Holds the shared instance; it stays null until the first GetInstance call and is not
        /// reset afterwards.
        /// </summary>
        private static LicenseErrorHelper _instance;
        public static LicenseErrorHelper GetInstance()
        {
            // Lazy creation: the first call pays for building and filling the table, and every
            // later call returns that same object, so edits to its Errors are seen by all later
            // callers of GetInstance.
            if (_instance == null)
            {
                _instance = new LicenseErrorHelper();
            }
            return _instance;
        }

        /// <summary>
        /// LicenseError does not override Equals or GetHashCode, so this HashSet compares by
        /// reference and will accept two entries with the same Error number. Keep numbers unique,
        /// because the lookups below use SingleOrDefault, which throws InvalidOperationException
        /// when more than one entry matches. The setter is public, so assigning a new collection
        /// replaces the whole table.
        /// </summary>
        public ICollection<LicenseError> Errors { get; set; }
        public LicenseErrorHelper()
        {
            // The collection must exist before Initialize runs, since Initialize only adds to it.
            Errors = new HashSet<LicenseError>();
            // Runs inside the constructor, so a new instance is never observed with an empty
            // table.
            Initialize();
        }
        /// <summary>
        /// Lookup by raw number: scans all entries and returns the one whose Error equals errno, or
        /// null when none does, e.g. this[404] gives the "Not Found" entry and this[999] gives
        /// null.
        /// </summary>
        public LicenseError this[int errno]
        {
            get
            {
                return Errors.SingleOrDefault(x => x.Error == errno);
            }
        }
        /// <summary>
        /// Same lookup keyed by the EmumLicenseError value cast to int, so it finds an entry only
        /// when that member's numeric value equals a number in the table; otherwise it returns
        /// null.
        /// </summary>
        public LicenseError this[EmumLicenseError errno]
        {
            get
            {
                return Errors.SingleOrDefault(x => x.Error == (int)errno);
            }
        }
        /// <summary>
        /// Turns a code into display text without the caller having to check for null: a known code
        /// yields its Description, an unknown one a generic fallback.
        /// </summary>
        public string Message(int errno)
        {
            // Same search as the int indexer; a null result selects the fallback below instead of
            // reaching Description.
            var licenseError = Errors.SingleOrDefault(x => x.Error == errno);
            if (licenseError == null)
            {
                // Fallback for codes missing from the table, e.g. Message(999) returns "Error:
                // 999".
                return $"Error: {errno}";
            }
            // Description is returned as stored, so placeholders such as {0} in entries like 684
            // or 727 are left for the caller to fill, e.g. with string.Format; Message(404) simply
            // returns "Not Found.".
            return licenseError.Description;
        }

        /// <summary>
        /// Loads the fixed table; each entry is (number, short name, description), and every number
        /// appears once.
        /// </summary>
        private void Initialize()
        {
            // Codes 0 through 20 use the member names of System.Net.WebExceptionStatus with
            // matching numbers, so (int)webException.Status can be passed straight to the indexer
            // or Message; e.g. a timeout, status 14, maps to the "Timeout" entry.
            Errors.Add(new LicenseError(0, "Succes", "Success."));
            Errors.Add(new LicenseError(1, "NameResolutionFailure", "The name resolver service could not resolve the host name."));
            Errors.Add(new LicenseError(2, "ConnectFailure", "The remote service point could not be contacted at the transport level."));
            Errors.Add(new LicenseError(3, "ReceiveFailure", "A complete response was not received from the remote server."));
            Errors.Add(new LicenseError(4, "SendFailure", "A complete request could not be sent to the remote server."));
            Errors.Add(new LicenseError(5, "PipelineFailure", "The request was a piplined request and the connection was closed before the response was received."));
            Errors.Add(new LicenseError(6, "RequestCanceled", "The request was canceled, the System.Net.WebRequest.Abort method was called, or an unclassifiable error occurred. This is the default value for System.Net.WebException.Status."));
            Errors.Add(new LicenseError(7, "ProtocolError", "The response received from the server was complete but indicated a protocol-level error. For example, an HTTP protocol error such as 401 Access Denied would use this status."));
            Errors.Add(new LicenseError(8, "ConnectionClosed", "The connection was prematurely closed."));
            Errors.Add(new LicenseError(9, "TrustFailure", "A server certificate could not be validated."));
            Errors.Add(new LicenseError(10, "SecureChannelFailure", "An error occurred while establishing a connection using SSL."));
            Errors.Add(new LicenseError(11, "ServerProtocolViolation", "The server response was not a valid HTTP response."));
            Errors.Add(new LicenseError(12, "KeepAliveFailure", "The connection for a request that specifies the Keep-alive header was closed unexpectedly."));
            Errors.Add(new LicenseError(13, "Pending", "An internal asynchronous request is pending."));
            Errors.Add(new LicenseError(14, "Timeout", "No response was received during the time-out period for a request."));
            Errors.Add(new LicenseError(15, "ProxyNameResolutionFailure", "The name resolver service could not resolve the proxy host name."));
            Errors.Add(new LicenseError(16, "UnknownError", "An exception of unknown type has occurred."));
            Errors.Add(new LicenseError(17, "MessageLengthLimitExceeded", "A message was received that exceeded the specified limit when sending a request or receiving a response from the server."));
            Errors.Add(new LicenseError(18, "CacheEntryNotFound", "The specified cache entry was not found."));
            Errors.Add(new LicenseError(19, "RequestProhibitedByCachePolicy", "The request was not permitted by the cache policy. In general, this occurs when a request is not cacheable and the effective policy prohibits sending the request to the server. You might receive this status if a request method implies the presence of a request body, a request method requires direct interaction with the server, or a request contains a conditional header."));
            Errors.Add(new LicenseError(20, "RequestProhibitedByProxy", "This request was not permitted by the proxy."));
            // From 100 on, most numbers and names are HTTP status codes with their reason phrases,
            // so an HTTP response status cast to int can be looked up too; 112, 151 and 167 are
            // not HTTP statuses and carry licensing messages instead.
            Errors.Add(new LicenseError(100, "Continue", "Continue."));
            Errors.Add(new LicenseError(101, "Switching protocols", "Switching protocols."));
            Errors.Add(new LicenseError(112, "TheInputStringIsNotValid", "The input string is not valid."));
            Errors.Add(new LicenseError(151, "Payload required", "Payload required."));
            Errors.Add(new LicenseError(167, "Usage based or Concurrency based only", "License can be of Usage based or Concurrency Based only."));
            // Success values are in the table as well (0 and 200 to 206), so finding a code here
            // does not by itself mean an error occurred.
            Errors.Add(new LicenseError(200, "Ok", "The client request has succeeded."));
            Errors.Add(new LicenseError(201, "Created", "Created."));
            Errors.Add(new LicenseError(202, "Accepted", "Accepted."));
            Errors.Add(new LicenseError(203, "Nonauthoritative Information", "Nonauthoritative Information."));
            Errors.Add(new LicenseError(204, "No Content", "No Content."));
            Errors.Add(new LicenseError(205, "Reset Content", "Reset Content."));
            Errors.Add(new LicenseError(206, "Partial Content", "Partial Content."));
            Errors.Add(new LicenseError(301, "Moved Permanently", "Moved Permanently."));
            Errors.Add(new LicenseError(302, "Objecte Moved", "Objecte Moved."));
            Errors.Add(new LicenseError(304, "Not Modified", "Not Modified."));
            Errors.Add(new LicenseError(307, "Temporary Redirect", "Temporary Redirect."));
            Errors.Add(new LicenseError(400, "Bad Request", "The request could not be understood by the server due to malformed syntax. The client should not repeat the request without modifications."));
            Errors.Add(new LicenseError(401, "Access Denied", "Logon failed."));
            Errors.Add(new LicenseError(403, "Forbidden", "Execute access forbidden."));
            Errors.Add(new LicenseError(404, "Not Found", "Not Found."));
            Errors.Add(new LicenseError(405, "Method Not Allowed", "Method Not Allowed."));
            Errors.Add(new LicenseError(406, "Not Acceptable", "The client has indicated with Accept headers that it will not accept any of the available representations of the resource."));
            Errors.Add(new LicenseError(408, "Request timed out", "Request timed out."));
            Errors.Add(new LicenseError(412, "Precondition failed", "Precondition failed."));
            // 414 is the HTTP number for URI Too Long, but here it means a subscription conflict;
            // the {0} in its description is a placeholder that Message does not fill.
            Errors.Add(new LicenseError(414, "Multiple Subscribing", "Cannot retrieve activation of more than one subscription. License Model attribute {0} exists in multiple Subscribing."));
            Errors.Add(new LicenseError(500, "Internal server error", "Internal server error."));
            Errors.Add(new LicenseError(501, "Header values specify a configuration that is not implemented", "Header values specify a configuration that is not implemented."));
            Errors.Add(new LicenseError(502, "Bad gateway or proxy", "Web server received an invalid response while acting as a gateway or proxy.."));
            Errors.Add(new LicenseError(503, "Service unavailable", "Service unavailable."));
            Errors.Add(new LicenseError(504, "GatewayTimeout", "An intermediate proxy server timed out while waiting for a response from another proxy or the origin server."));
            Errors.Add(new LicenseError(505, "HttpVersionNotSupported", "The requested HTTP version is not supported by the server."));
            // From 623 onward the numbers are licensing-service results rather than transport or
            // HTTP statuses; their names are not unique (627, 805 and 830 share a name), so
            // entries must be looked up by number, not by Name.
            Errors.Add(new LicenseError(623, "Enter License Key String", "Enter a requst code or a license Key String."));
            Errors.Add(new LicenseError(625, "Not Authorized", "You are not authorized to activate/retrieve this product."));
            Errors.Add(new LicenseError(626, "Activation is not allowed", "Activation is not allowed for this license key."));
            Errors.Add(new LicenseError(627, "The license role start date is in future", "The license role start date is in future then it cannot be activated."));
            Errors.Add(new LicenseError(628, "The license role has expired", "The license role has expired then tt cannot be activated."));
            Errors.Add(new LicenseError(629, "The activation allowed", "The activation allowed value can either be true or false."));
            Errors.Add(new LicenseError(638, "Give all parameter Item for activation", "Please give all parameter for Activation of Entitlement."));
            Errors.Add(new LicenseError(642, "No product is available", "No product is available for activation."));
            Errors.Add(new LicenseError(643, "No feature is available", "No feature is available for activation."));
            Errors.Add(new LicenseError(645, "The request code is not valid", "The request is not valid."));
            Errors.Add(new LicenseError(651, "Specify only one valid license string", "Specify only one valid license string."));
            Errors.Add(new LicenseError(656, "The role validity period has yet to start", "The license role validity period has yet to start."));
            Errors.Add(new LicenseError(657, "The role validity period has expired", "The license role validity period has expired."));
            Errors.Add(new LicenseError(669, "The contact must be registered in order to activate a license key", "The contact must be registered in order to activate a license key."));
            // This description has two placeholders, {1} for the product cost and {0} for the
            // remaining balance, with {1} appearing first in the text, so arguments must be
            // supplied in index order, not reading order.
            Errors.Add(new LicenseError(670, "Activation not allowed", "Activation not allowed. The product's cost {1} is more than the balance left.{0}."));
            Errors.Add(new LicenseError(671, "Activation cannot be completed", "Activation cannot be completed. There are no License Models associated with the entitlement."));
            Errors.Add(new LicenseError(672, "In the draft stage", "Activation is no longer in the draft stage."));
            Errors.Add(new LicenseError(673, "Disabled/Closed line Item cannot be activated", "Disabled/Closed line Item cannot be activated."));
            Errors.Add(new LicenseError(674, "The line item's end date is in past", "Activation cannot be completed. The line item's end date is in past."));
            Errors.Add(new LicenseError(683, "Could not find the activation details", "Could not find the activation details."));
            Errors.Add(new LicenseError(684, "Unable to retrieve activation", "Unable to retrieve activation for activation code - {0}."));
            Errors.Add(new LicenseError(685, "The license key does not exist", "The license key does not exist."));
            Errors.Add(new LicenseError(686, "Specify a valid recharge value", "The recharge amount cannot be greater than the entitlement item cost. Specify a valid recharge value."));
            Errors.Add(new LicenseError(693, "Provide a valid request code", "No activation exists for the request code. Provide a valid request code."));
            Errors.Add(new LicenseError(697, "No attribute exists", "No attribute exists for the given attribute ID."));
            Errors.Add(new LicenseError(719, "Invalid activation state", "Invalid activation state. Refer to the document for valid activation states."));
            // {0} here stands for the maximum contact count; like the other templated entries it
            // reaches callers of Message unformatted.
            Errors.Add(new LicenseError(722, "Maximum number of contact", "Maximum number of Contact that can be associated with an activation is {0}."));
            Errors.Add(new LicenseError(723, "Activate does not exist", "Activate does not exist. To add, select \"Add if not already available\"."));
            Errors.Add(new LicenseError(724, "Enter a valid quantity", "Enter a valid quantity. The quantity cannot be zero and cannot be greater than the available quantity."));
            Errors.Add(new LicenseError(726, "Feature licenseKeyRef not found", "Feature licenseKeyRef not found."));
            Errors.Add(new LicenseError(727, "Value of licenseKeyRef is not valid", "Value of licenseKeyRef {0} is not valid."));
            Errors.Add(new LicenseError(728, "Product does not exist", "Product does not exist."));
            Errors.Add(new LicenseError(802, "Not in complete state", "Activation not allowed, as license role not in complete state."));
            Errors.Add(new LicenseError(805, "The license role start date is in future", "Activation is not allowed. The license role's start date is in future."));
            Errors.Add(new LicenseError(810, "Error in reading a file", "Error in reading the {0} file. Contact the system administrator for assistance."));
            Errors.Add(new LicenseError(811, "The search criteria is not valid", "The search criteria is not valid. Specify a locking code, request code, or license string."));
            Errors.Add(new LicenseError(812, "The license file is not valid", "The license file is not valid."));
            Errors.Add(new LicenseError(824, "Invalid operation", "Invalid operation. Cannot obtain license certificate for an activation (id- {0})."));
            Errors.Add(new LicenseError(828, "Renewal not allowed", "Renewal not allowed for this activation."));
            Errors.Add(new LicenseError(830, "The license role start date is in future", "Activation cannot be completed. The line item's start date is in future."));
            Errors.Add(new LicenseError(831, "The quantity is not sufficient", "Activation cannot be performed as the quantity is not sufficient."));
            Errors.Add(new LicenseError(832, "Line item requirs", "Line Item of more than one license provided for activation."));
            Errors.Add(new LicenseError(835, "License Model start date is more than the renew date", "License Model start date is more than the renew date."));
            Errors.Add(new LicenseError(839, "Unable to retrive attribute", "Unable to retrieve Activation License Model attribute."));
            Errors.Add(new LicenseError(840, "Activation already renewed", "Activation already renewed."));
            Errors.Add(new LicenseError(841, "Only completed activation can be revoked", "Only completed activation can be revoked."));
            Errors.Add(new LicenseError(857, "The license role already exists", "The license role already exists."));
            Errors.Add(new LicenseError(858, "Request code already exists", "Request code already exists."));
            Errors.Add(new LicenseError(867, "Email-Id doest not exist", "Provided activator email-Id does not exist."));
            Errors.Add(new LicenseError(869, "Invalid value", "The expression specified for the {0} attribute is either invalid or evaluated to an empty value. For assistance, contact the system administrator with the error code and entitlement ID."));
            Errors.Add(new LicenseError(870, "Re-host not allowed for this activation", "Re-host not allowed for this activation."));
            Errors.Add(new LicenseError(903, "Locale Code is not valid", "Locale Code is not valid."));
            Errors.Add(new LicenseError(1130, "Specify a valid value", "The level of the enforcement can either be feature (1) or product (2). Specify a valid value."));
            Errors.Add(new LicenseError(1133, "Error in adding Detached Usage History data", "Error in adding Detached Usage History data."));
            Errors.Add(new LicenseError(1136, "Invalid license lock status", "Invalid license lock status. Specify license lock status as unlocked or locked."));
            Errors.Add(new LicenseError(1143, "Specify a valid activation code.", "Specify a valid activation code."));
            Errors.Add(new LicenseError(1155, "Encountered an error", "Encountered an error while obtaining the license certificate."));
            Errors.Add(new LicenseError(1163, "The License Model attribute cannot be modified in payload", "The License Model attribute cannot be modified in payload. Contact the system administrator for assistance."));
            Errors.Add(new LicenseError(1164, "The License Model attribute removed from payload", "The License Model attribute removed from payload. Contact the system administrator for assistance."));
            Errors.Add(new LicenseError(1180, "The activation is not activated", "Activation upgrade not allowed because the activation is not activated."));
            Errors.Add(new LicenseError(1181, "The activation is not completely revoked", "Activation upgrade not allowed because the activation is not completely revoked."));
            Errors.Add(new LicenseError(1182, "Activation upgrade does not require revocation", "Activation upgrade does not require revocation."));
            Errors.Add(new LicenseError(1184, "Activation update not allowed as the remaining update count is 0", "Activation update not allowed as the remaining update count is 0."));
            Errors.Add(new LicenseError(1186, "Activation not found", "Activation not found."));
            Errors.Add(new LicenseError(1204, "Activation cannot be performed", "Activation cannot be performed as the quantity is not available for one of the line item selected."));
            Errors.Add(new LicenseError(1501, "A product information requires", "Provide product Key or provide product Name and product Version."));
            Errors.Add(new LicenseError(1520, "Provide a version-less variant", "Provide a version-less variant."));
            Errors.Add(new LicenseError(1782, "Not complete or disabled license role", "Not complete or disabled license role."));
            Errors.Add(new LicenseError(2016, "Cannot change Customer at Activation level", "Cannot change Customer at Activation level."));
            Errors.Add(new LicenseError(2031, "Invalid key DurationType", "Invalid key DurationType."));
            Errors.Add(new LicenseError(2034, "A license is in CLOSED state", "Activation is not allowed because entitlement is in CLOSED state."));
            Errors.Add(new LicenseError(2324, "Invalid Lease XML", "Invalid Lease XML."));
            Errors.Add(new LicenseError(2346, "Identifier cannot Modified After Activation", "Identifier cannot Modified After Activation."));
            Errors.Add(new LicenseError(2351, "Ignore State Comparison in Activation having mismatch", "Ignore State Comparison in Activation having mismatch."));
            Errors.Add(new LicenseError(4009, "Product not exist", "Product not exist."));
            Errors.Add(new LicenseError(4010, "Feature not exist", "Feature not exist."));
            // 4031 is a template whose {0} takes a PKID value.
            Errors.Add(new LicenseError(4031, "Different variant", "Machine already have license for different variant for PKID {0}."));
            Errors.Add(new LicenseError(4034, "A license is in DISABLED state", "Activation is not allowed because entitlement is in DISABLED state."));
            // The five-digit codes 15611–15620 concern protection keys and their C2V data rather
            // than activation records.
            Errors.Add(new LicenseError(15611, "The C2V is corrupted", "Cannot complete the activation. The C2V is corrupted or missing. Get the latest C2V and try again."));
            Errors.Add(new LicenseError(15613, "The C2V version is not match", "The C2V was generated using an outdated version of the RTE. Update to RTE v7.80 or later and try again."));
            Errors.Add(new LicenseError(15614, "This key is not valid", "This key is not in sync with Sentinel EMS. To re-enable it, use the license management system that was last used to update the key."));
            Errors.Add(new LicenseError(15619, "The protection key is disabled", "The protection key is disabled. Contact our support team for assistance with re-enabling the key."));
            Errors.Add(new LicenseError(15620, "Differnt format", "Cannot Activate Product Key of different Entitlements for Sentinel LDK."));
            // These last three entries sit after the larger 156xx codes; position in the list has
            // no effect, because every lookup scans the whole set.
            Errors.Add(new LicenseError(3048, "Stage is not valid for provided device state", "Stage is not valid for provided device state."));
            Errors.Add(new LicenseError(3040, "Enter values for the license locking attributes", "Enter values for the license locking attributes."));
            Errors.Add(new LicenseError(3047, "Device Id or Machine code cannot be retrived", "Device Id or Machine code cannot be retrived."));
        }
    }
}
