/*
 * Identifies the machine's hardware network cards and reports their MAC addresses, either alone or
 * paired with unicast addresses, and also provides logging helpers that dump adapter details.
 * Initialize reads ServiceName values from the NetworkCards registry key into the shared static
 * list HardwareNetworkCards. Every lookup then keeps only adapters whose Id appears in that list,
 * so Initialize has to be called before any lookup. The Primary lookups also keep only addresses
 * that the host name resolves to as IPv4 through DNS, trying Up adapters first and then adapters
 * in any state. Each lookup throws when no network is available, but logs any later exception and
 * returns what it gathered up to that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace LicenseWebAPI.Local
{
    using LicenseWebAPI.Controllers.Models;
    using Microsoft.Win32;

    /// <summary>
    /// The class has no access modifier, so it is internal to its assembly. Every member is static,
    /// and the list below is the only state they share: Initialize writes it and every lookup reads
    /// it.
    /// </summary>
    static class NetworkUtil
    {
        /// <summary>
        /// Holds registry ServiceName strings that are compared against NetworkInterface.Id with
        /// List.Contains. That comparison is ordinal and case-sensitive, so an Id that differs from
        /// a stored value only in letter case does not match.
        /// </summary>
        private static List<string> HardwareNetworkCards = new List<string>();

        /// <summary>
        /// Fills HardwareNetworkCards with the ServiceName of each subkey under NetworkCards. All
        /// the lookups in this class filter on that list, so Initialize must run first. Nothing
        /// clears the list, so a second call appends duplicates.
        /// </summary>
        public static void Initialize()
        {
            // OpenSubKey opens the key read-only and returns null when the key does not exist,
            // which the check below handles. The using releases the handle when the method ends,
            // including when an exception leaves the loop early.
            using (RegistryKey networkCardsRegistryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\NetworkCards"))
            {
                if (networkCardsRegistryKey != null)
                {
                    Utility.Debug.Log.TraceLog("NetworkCards exist");
                    // Each subkey name is one card entry. Every subkey is opened in turn, and all
                    // of its values are read and logged.
                    string[] subkeyNames = networkCardsRegistryKey.GetSubKeyNames();
                    foreach (string subkey in subkeyNames)
                    {
                        // Each child handle is disposed at the end of its own iteration, so at
                        // most one child key is open at any time alongside the parent.
                        using (RegistryKey subRegistryKey = networkCardsRegistryKey.OpenSubKey(subkey))
                        {
                            string[] valuenames = subRegistryKey.GetValueNames();
                            foreach (string valuename in valuenames)
                            {
                                // Every value of every subkey is logged before the ServiceName check. A
                                // value that is null would throw here, and there is no catch in this
                                // method.
                                Utility.Debug.Log.TraceLog(String.Format("{0,-8}: {1}", valuename, subRegistryKey.GetValue(valuename).ToString()));
                                // The value name is compared exactly and with case sensitivity. A
                                // subkey with no value named exactly ServiceName adds nothing to
                                // the list.
                                if (valuename == "ServiceName")
                                {
                                    // The value is read a second time and turned into text with
                                    // ToString. A ServiceName that appears under two subkeys is
                                    // stored twice, which does not change any lookup, because
                                    // Contains only tests whether a value is present.
                                    HardwareNetworkCards.Add(subRegistryKey.GetValue(valuename).ToString());
                                }
                            }
                        }
                    }
                }
                else
                {
                    // When the key is missing, the list stays empty and every lookup returns an empty
                    // result.
                    Utility.Debug.Log.TraceLog("NetworkCards is not exist. ");
                }
            }
        }

        /// <summary>
        /// Returns the MAC of a hardware card that owns a unicast address the host name resolves
        /// to. The text comes from PhysicalAddress.ToString, which gives hex digits with no
        /// separators; a six-byte address, for example, gives twelve characters.
        /// </summary>
        public static string GetPrimaryPhysicalAddressString()
        {
            // The empty string marks not found. The fallback pass below tests for it, and it is
            // also what the caller receives on failure.
            string ephysicaladdress = "";

            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                // This check runs before the try, so this exception reaches the caller rather than
                // being logged. All the public lookups below follow the same rule.
                throw new Exception("None Network Available");
            }

            // Retrieve the Name of HOST    
            string host = Dns.GetHostName();
            // Dns.GetHostName also runs outside the try, so a failure while reading the host name
            // reaches the caller instead of being logged.
            Utility.Debug.Log.TraceLog("Using current host: " + host);

            try
            {
                // The adapter array is fetched once and used by both passes, so the fallback
                // searches the same set of adapters as the first pass.
                var adapters = NetworkInterface.GetAllNetworkInterfaces();
                // The query is deferred, so the host lookup has already run, but the Where and
                // Select run again on each Contains call. Its results are IPv4 only, so IPv6
                // unicast addresses never match.
                var iips = Dns.GetHostEntry(host).AddressList.Where(a => a.AddressFamily == AddressFamily.InterNetwork).Select(a => a.ToString());

                // Adapters that are neither Ethernet nor Wireless80211 are dropped, as are
                // adapters without IPv4 support. This first pass also requires OperationalStatus
                // Up.
                foreach (var adapter in from adapter in adapters
                                        where adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                                                adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                                        where adapter.OperationalStatus == OperationalStatus.Up &&
                                                adapter.Supports(NetworkInterfaceComponent.IPv4)
                                        select adapter)
                {
                    // Only adapters whose Id matches a ServiceName read by Initialize count as
                    // hardware cards, so every lookup here returns nothing until Initialize has
                    // run. Adapters with no entry under NetworkCards, such as virtual ones, are
                    // left out by this check.
                    if (HardwareNetworkCards.Contains(adapter.Id))
                    {
                        // UnicastAddresses holds both IPv4 and IPv6 entries. All of them are
                        // checked against iips, but only the IPv4 ones can match.
                        var unicastIPAddress = adapter.GetIPProperties().UnicastAddresses;
                        foreach (var item in unicastIPAddress)
                        {
                            // Matching is done on text, which works because both sides come from
                            // IPAddress.ToString and so format the same IPv4 address the same way.
                            var address = item.Address.ToString();
                            // iips holds the IPv4 addresses that the host name resolves to. An
                            // adapter is chosen only when one of its unicast addresses is among
                            // them, so the address match decides which card is primary.
                            if (iips.Contains(address))
                            {
                                ephysicaladdress = adapter.GetPhysicalAddress().ToString();
                                // The break only leaves the unicast loop; the outer loop keeps
                                // going. If several cards match, the last one enumerated
                                // overwrites the earlier ones.
                                break;
                            }
                        }
                    }
                }

                // This is a fallback when no adapter that is Up matched. The same search runs
                // again without the OperationalStatus filter, so a card that is down but still
                // holds a matching address can be picked.
                if (string.IsNullOrWhiteSpace(ephysicaladdress))
                {
                    // This query is identical to the first one except that the OperationalStatus
                    // condition is gone. Up adapters are walked again, but they already failed to
                    // match, so a hit here normally comes from an adapter in some other state.
                    foreach (var adapter in from adapter in adapters
                                            where adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                                                    adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                                            where adapter.Supports(NetworkInterfaceComponent.IPv4)
                                            select adapter)
                    {
                        // The same registry filter applies, so cards without a NetworkCards entry
                        // are still left out of the fallback.
                        if (HardwareNetworkCards.Contains(adapter.Id))
                        {
                            var unicastIPAddress = adapter.GetIPProperties().UnicastAddresses;
                            foreach (var item in unicastIPAddress)
                            {
                                var address = item.Address.ToString();
                                if (iips.Contains(address))
                                {
                                    // As in the first pass, the break leaves only the address
                                    // loop, so a later matching card replaces this value.
                                    ephysicaladdress = adapter.GetPhysicalAddress().ToString();
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from the DNS lookup or the adapter queries land here. The result
                // keeps whatever was assigned before the failure: either a MAC from an earlier
                // match or the empty string.
                Utility.Debug.Log.TraceLog("[DoResolve] Exception: " + e.ToString());
            }

            // Returns an empty string when no card matched or when an exception was caught and
            // logged. Callers cannot tell these cases apart.
            return ephysicaladdress;
        }

        /// <summary>
        /// Runs the same two-pass search as GetPrimaryPhysicalAddressString, but returns the raw
        /// bytes from GetAddressBytes instead of text, and null instead of an empty string when
        /// nothing is found.
        /// </summary>
        public static byte[] GetPrimaryPhysicalAddressBytes()
        {
            // null is the not-found marker that decides whether the fallback pass runs, and it is
            // what callers get when no card matched.
            byte[] ephysicaladdress = null;

            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                throw new Exception("None Network Available");
            }

            // Retrieve the Name of HOST 
            string host = Dns.GetHostName();
            // The host name is read outside the try, so an exception from GetHostName propagates
            // to the caller and is not logged.
            Utility.Debug.Log.TraceLog("Using current host: " + host);

            try
            {
                var adapters = NetworkInterface.GetAllNetworkInterfaces();
                // These are the host's IPv4 addresses as strings. The Where and Select run again
                // on every Contains call below.
                var iips = Dns.GetHostEntry(host).AddressList.Where(a => a.AddressFamily == AddressFamily.InterNetwork).Select(a => a.ToString());

                // First pass: Up Ethernet and Wireless80211 adapters that support IPv4.
                foreach (var adapter in from adapter in adapters
                                        where adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                                                adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                                        where adapter.OperationalStatus == OperationalStatus.Up &&
                                                adapter.Supports(NetworkInterfaceComponent.IPv4)
                                        select adapter)
                {
                    // Only cards listed by Initialize take part; with an empty list, both passes
                    // find nothing and the method returns null.
                    if (HardwareNetworkCards.Contains(adapter.Id))
                    {
                        var unicastIPAddress = adapter.GetIPProperties().UnicastAddresses;
                        foreach (var item in unicastIPAddress)
                        {
                            var address = item.Address.ToString();
                            if (iips.Contains(address))
                            {
                                // The break leaves only the address loop, so if several cards
                                // match, the last one enumerated decides the returned bytes.
                                ephysicaladdress = adapter.GetPhysicalAddress().GetAddressBytes();
                                break;
                            }
                        }
                    }
                }

                // null means nothing was found in the Up pass. Because of that, a card whose
                // physical address has zero bytes still counts as found and stops the fallback.
                if (ephysicaladdress == null)
                {
                    // Fallback query without the Up condition, reached only while the result is
                    // still null.
                    foreach (var adapter in from adapter in adapters
                                            where adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                                                    adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                                            where adapter.Supports(NetworkInterfaceComponent.IPv4)
                                            select adapter)
                    {
                        if (HardwareNetworkCards.Contains(adapter.Id))
                        {
                            var unicastIPAddress = adapter.GetIPProperties().UnicastAddresses;
                            foreach (var item in unicastIPAddress)
                            {
                                var address = item.Address.ToString();
                                if (iips.Contains(address))
                                {
                                    ephysicaladdress = adapter.GetPhysicalAddress().GetAddressBytes();
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception here returns whatever array was assigned before it, which may still
                // be null.
                Utility.Debug.Log.TraceLog("[DoResolve] Exception: " + e.ToString());
            }

            // Returns null when no card matched or the lookup threw.
            return ephysicaladdress;
        }

        /// <summary>
        /// Maps each matching host IPv4 address to its card's formatted MAC. Unlike the
        /// single-value Primary methods, every matching card adds its own entry instead of the last
        /// one winning. Each card adds at most one pair, because of the break after its first
        /// match.
        /// </summary>
        public static Dictionary<string, string> GetPrimaryIp4AndPhysicalAddressString()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                throw new Exception("None Network Available");
            }

            // Created before the try so that every path after the availability check returns an
            // instance, possibly empty, and callers never get null.
            Dictionary<string, string> kvpdata = new Dictionary<string, string>();

            // Retrieve the Name of HOST 
            string host = Dns.GetHostName();

            // Dns.GetHostName above runs outside this try, so its failure propagates. From here
            // on, failures are logged and the dictionary is returned as far as it got.
            try
            {
                var adapters = NetworkInterface.GetAllNetworkInterfaces();
                // The host's IPv4 addresses as text. The query is deferred and is enumerated again
                // by each Contains call below.
                var iips = Dns.GetHostEntry(host).AddressList
                                        .Where(a => a.AddressFamily == AddressFamily.InterNetwork)
                                        .Select(a => a.ToString());

                // Up Ethernet and Wi-Fi adapters with IPv4 support. The query runs when the
                // foreach below enumerates it.
                var nis = from adapter in adapters
                          where adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                            adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                          where adapter.OperationalStatus == OperationalStatus.Up &&
                                        adapter.Supports(NetworkInterfaceComponent.IPv4)
                          select adapter;

                foreach (var adapter in nis)
                {
                    // Adapters missing from the registry list are skipped before their IP
                    // properties are read.
                    if (HardwareNetworkCards.Contains(adapter.Id))
                    {
                        var unicastIPAddress = adapter.GetIPProperties().UnicastAddresses;
                        foreach (var item in unicastIPAddress)
                        {
                            var address = item.Address.ToString();
                            if (iips.Contains(address))
                            {
                                // The plain MAC text before formatting: twelve hex digits with no
                                // separators for a six-byte address.
                                String pa = adapter.GetPhysicalAddress().ToString();
                                // The result of InsertString, with 2 and "-", is what gets stored
                                // and returned. How the MAC text is split depends on that helper,
                                // so changing its arguments changes every stored value.
                                pa = StringExtension.InsertString(pa, 2, "-");
                                // Dictionary.Add throws on a duplicate key. If two cards report
                                // the same address, the catch ends the whole search and returns
                                // only the pairs gathered so far.
                                kvpdata.Add(address, pa);
                                // Stops after this card's first matching address, so a card that
                                // owns two host addresses records only the first one in
                                // UnicastAddresses order.
                                break;
                            }
                        }
                    }
                }

                // Fallback pass, used only when the Up-only pass added nothing. It repeats the
                // search over adapters in any operational state.
                if (kvpdata.Count == 0)
                {
                    // Same filters as nis without the Up requirement. It is only built when the
                    // first pass added nothing.
                    var ni2 = from adapter in adapters
                              where adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                                adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                              where adapter.Supports(NetworkInterfaceComponent.IPv4)
                              select adapter;

                    foreach (var adapter in ni2)
                    {
                        // The same registry filter as the first pass keeps virtual or unlisted
                        // adapters out of the fallback.
                        if (HardwareNetworkCards.Contains(adapter.Id))
                        {
                            var unicastIPAddress = adapter.GetIPProperties().UnicastAddresses;
                            foreach (var item in unicastIPAddress)
                            {
                                var address = item.Address.ToString();
                                if (iips.Contains(address))
                                {
                                    String pa = adapter.GetPhysicalAddress().ToString();
                                    pa = StringExtension.InsertString(pa, 2, "-");
                                    // The duplicate-key rule of the first pass applies here too: a
                                    // repeated address throws and ends the search.
                                    kvpdata.Add(address, pa);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // After a logged exception, kvpdata still holds the pairs added before the failure
                // and is returned as is.
                Utility.Debug.Log.TraceLog("[DoResolve] Exception: " + e.ToString());
            }

            return kvpdata;
        }
        /// <summary>
        /// Unlike the Primary variants, this method does not match against DNS. Every unicast
        /// address of each Up hardware card is mapped to that card's MAC. IPv6 addresses are
        /// included too, since the IPv4 filter applies only to whether the adapter supports IPv4.
        /// </summary>
        public static Dictionary<string, string> GetUpIp4AndPhysicalAddressString()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                throw new Exception("None Network Available");
            }

            // Keys are address strings, so one card with several addresses appears under several
            // keys that share the same MAC text, for example an IPv4 key and an IPv6 key.
            Dictionary<string, string> kvpdata = new Dictionary<string, string>();

            // Retrieve the Name of HOST 
            string host = Dns.GetHostName();

            // No DNS lookup runs inside this try, so only the adapter queries and the dictionary
            // inserts can fail here.
            try
            {
                // GetAllNetworkInterfaces is called when the foreach below starts enumerating this
                // query.
                var niQuery = from adapter in NetworkInterface.GetAllNetworkInterfaces()
                              where adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                                adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                              where adapter.OperationalStatus == OperationalStatus.Up &&
                                        adapter.Supports(NetworkInterfaceComponent.IPv4)
                              select adapter;

                foreach (var adapter in niQuery)
                {
                    if (HardwareNetworkCards.Contains(adapter.Id))
                    {
                        var unicastIPAddress = adapter.GetIPProperties().UnicastAddresses;
                        foreach (var item in unicastIPAddress)
                        {
                            var address = item.Address.ToString();
                            // The MAC is fetched and formatted once per address rather than once
                            // per card, so every address of a card gets the same formatted text.
                            String pa = adapter.GetPhysicalAddress().ToString();
                            pa = StringExtension.InsertString(pa, 2, "-");
                            // A repeated address key throws, and the catch below then returns a
                            // partial dictionary.
                            kvpdata.Add(address, pa);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Pairs added before an exception stay in the dictionary that is returned.
                Utility.Debug.Log.TraceLog("[DoResolve] Exception: " + e.ToString());
            }

            return kvpdata;
        }
        /// <summary>
        /// Same as GetUpIp4AndPhysicalAddressString, except that it keeps adapters whatever their
        /// operational status.
        /// </summary>
        public static Dictionary<string, string> GetIp4AndPhysicalAddressString()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                throw new Exception("None Network Available");
            }

            // Created before the try so that the method returns an instance even when the scan
            // fails partway.
            Dictionary<string, string> kvpdata = new Dictionary<string, string>();

            // Retrieve the Name of HOST 
            string host = Dns.GetHostName();

            try
            {
                // With no OperationalStatus condition, adapters that are Down, and their
                // addresses, are included.
                var niQuery = from adapter in NetworkInterface.GetAllNetworkInterfaces()
                                        where adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                                            adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                                        where adapter.Supports(NetworkInterfaceComponent.IPv4)
                                        select adapter;

                foreach (var adapter in niQuery)
                {
                    if (HardwareNetworkCards.Contains(adapter.Id))
                    {
                        var unicastIPAddress = adapter.GetIPProperties().UnicastAddresses;
                        foreach (var item in unicastIPAddress)
                        {
                            var address = item.Address.ToString();
                            String pa = adapter.GetPhysicalAddress().ToString();
                            pa = StringExtension.InsertString(pa, 2, "-");
                            // The same address string seen on two cards throws here, and the catch
                            // returns the pairs gathered up to then.
                            kvpdata.Add(address, pa);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so the caller only sees a shorter
                // dictionary.
                Utility.Debug.Log.TraceLog("[DoResolve] Exception: " + e.ToString());
            }

            return kvpdata;
        }

        /// <summary>
        /// Returns a list rather than a dictionary, so repeated addresses are kept instead of
        /// throwing. Name holds the address and Value holds the formatted MAC.
        /// </summary>
        public static List<NameParameter> GetIp4AndPhysicalAddressInfo()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                throw new Exception("None Network Available");
            }

            // Entries keep enumeration order: cards in the order GetAllNetworkInterfaces returns
            // them, and each card's addresses in UnicastAddresses order.
            List<NameParameter> listdata = new List<NameParameter>();

            // Retrieve the Name of HOST 
            string host = Dns.GetHostName();

            try
            {
                // Adapters in any operational state that are Ethernet or Wireless80211 and support
                // IPv4.
                var niQuery = from adapter in NetworkInterface.GetAllNetworkInterfaces()
                              where adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                                  adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                              where adapter.Supports(NetworkInterfaceComponent.IPv4)
                              select adapter;

                foreach (var adapter in niQuery)
                {
                    // Cards missing from the registry list add no entries, whatever their
                    // addresses.
                    if (HardwareNetworkCards.Contains(adapter.Id))
                    {
                        var unicastIPAddress = adapter.GetIPProperties().UnicastAddresses;

                        foreach (var item in unicastIPAddress)
                        {
                            var address = item.Address.ToString();
                            String pa = adapter.GetPhysicalAddress().ToString();
                            pa = StringExtension.InsertString(pa, 2, "-");
                            // Name takes the address text and Value the formatted MAC. There is
                            // one entry per address, so a card with three unicast addresses gives
                            // three entries with the same Value.
                            NameParameter np = new NameParameter
                            {
                                Name = address,
                                Value = pa
                            };
                            listdata.Add(np);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Entries added before an exception stay in the returned list.
                Utility.Debug.Log.TraceLog("[DoResolve] Exception: " + e.ToString());
            }

            return listdata;
        }

        /// <summary>
        /// One entry per hardware card, all with Name "MAC". The operational state and IP addresses
        /// play no part.
        /// </summary>
        public static List<NameParameter> GetEthernetIp4AndPhysicalAddressInfo()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                throw new Exception("None Network Available");
            }

            // Each listed hardware card adds at most one entry, regardless of how many addresses
            // it has.
            List<NameParameter> listdata = new List<NameParameter>();

            // Retrieve the Name of HOST 
            string host = Dns.GetHostName();

            try
            {
                // IPv4 support is still required even though no addresses are read, so an adapter
                // that supports only IPv6 is left out.
                var niQuery = from adapter in NetworkInterface.GetAllNetworkInterfaces()
                              where adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                                  adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                              where adapter.Supports(NetworkInterfaceComponent.IPv4)
                              select adapter;

                foreach (var adapter in niQuery)
                {
                    // Registry duplicates add no extra entries here, because Contains only tests
                    // whether the Id is present.
                    if (HardwareNetworkCards.Contains(adapter.Id))
                    {
                        // The text is upper-cased before the separator is inserted. The other
                        // string methods do not upper-case theirs.
                        var pa = adapter.GetPhysicalAddress().ToString().ToUpper();
                        pa = StringExtension.InsertString(pa, 2, "-");
                        // With a fixed Name, entries differ only by Value. Two cards, for example,
                        // give two entries both named MAC.
                        NameParameter np = new NameParameter
                        {
                            Name = "MAC",
                            Value = pa
                        };
                        listdata.Add(np);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception from a later adapter keeps the entries already added.
                Utility.Debug.Log.TraceLog("[DoResolve] Exception: " + e.ToString());
            }

            return listdata;
        }

        /// <summary>
        /// Map form of the Primary search with raw bytes as values. Each Up card whose unicast
        /// address matches a host IPv4 address adds one pair, and the any-state pass runs only when
        /// none did.
        /// </summary>
        public static Dictionary<string, byte[]> GetPrimaryIp4AndPhysicalAddress()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                throw new Exception("None Network Available");
            }

            // Created before the try so that callers get an empty dictionary rather than null when
            // nothing matches or a lookup fails.
            Dictionary<string, byte[]> kvpip4physical = new Dictionary<string, byte[]>();

            // Retrieve the Name of HOST 
            string host = Dns.GetHostName();

            try
            {
                var adapters = NetworkInterface.GetAllNetworkInterfaces();
                // The host's IPv4 addresses as strings, compared against each unicast address
                // below.
                var iips = Dns.GetHostEntry(host).AddressList
                                        .Where(a => a.AddressFamily == AddressFamily.InterNetwork)
                                        .Select(a => a.ToString());

                // The first pass covers only Up adapters; the same adapters array also feeds the
                // fallback query.
                var nis = from adapter in adapters
                          where adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                            adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                          where adapter.OperationalStatus == OperationalStatus.Up &&
                                        adapter.Supports(NetworkInterfaceComponent.IPv4)
                          select adapter;

                foreach (var adapter in nis)
                {
                    // Only cards recorded by Initialize are considered.
                    if (HardwareNetworkCards.Contains(adapter.Id))
                    {
                        var unicastIPAddress = adapter.GetIPProperties().UnicastAddresses;
                        foreach (var item in unicastIPAddress)
                        {
                            var address = item.Address.ToString();
                            if (iips.Contains(address))
                            {
                                // Add can throw on a repeated address, and the catch then returns
                                // whatever was collected up to that point.
                                kvpip4physical.Add(address, adapter.GetPhysicalAddress().GetAddressBytes());
                                // Like the string version, this records one address per card,
                                // namely its first match in UnicastAddresses order.
                                break;
                            }
                        }
                    }
                }

                // Fallback over adapters in any state, used only when the Up pass found no address
                // that matched DNS.
                if (kvpip4physical.Count == 0)
                {
                    // Same filters as nis without the Up condition. It is built only when the
                    // first pass produced no pair.
                    var ni2 = from adapter in adapters
                              where adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                                adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                              where adapter.Supports(NetworkInterfaceComponent.IPv4)
                              select adapter;

                    foreach (var adapter in ni2)
                    {
                        if (HardwareNetworkCards.Contains(adapter.Id))
                        {
                            var unicastIPAddress = adapter.GetIPProperties().UnicastAddresses;
                            foreach (var item in unicastIPAddress)
                            {
                                var address = item.Address.ToString();
                                if (iips.Contains(address))
                                {
                                    // Each value is the byte array that GetAddressBytes returns
                                    // for this card.
                                    kvpip4physical.Add(address, adapter.GetPhysicalAddress().GetAddressBytes());
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Pairs added before the exception remain in the returned dictionary.
                Utility.Debug.Log.TraceLog("[DoResolve] Exception: " + e.ToString());
            }

            return kvpip4physical;
        }
        /// <summary>
        /// The byte-array form of GetUpIp4AndPhysicalAddressString: every unicast address of each
        /// Up hardware card, with no DNS match.
        /// </summary>
        public static Dictionary<string, byte[]> GetUpIp4AndPhysicalAddress()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                throw new Exception("None Network Available");
            }

            // Keyed by every unicast address, IPv4 and IPv6, of each Up hardware card; several
            // keys can share one card's bytes.
            Dictionary<string, byte[]> ret = new Dictionary<string, byte[]>();

            // Retrieve the Name of HOST 
            string host = Dns.GetHostName();

            try
            {
                // The IPv4 filter only decides which adapters qualify; it does not limit which of
                // their addresses are added.
                var niQuery = from adapter in NetworkInterface.GetAllNetworkInterfaces()
                              where adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                                adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                              where adapter.OperationalStatus == OperationalStatus.Up &&
                                        adapter.Supports(NetworkInterfaceComponent.IPv4)
                              select adapter;

                foreach (var adapter in niQuery)
                {
                    if (HardwareNetworkCards.Contains(adapter.Id))
                    {
                        var unicastIPAddress = adapter.GetIPProperties().UnicastAddresses;
                        foreach (var item in unicastIPAddress)
                        {
                            var address = item.Address.ToString();
                            // A duplicate address throws inside the try, and the catch then
                            // returns the pairs added so far.
                            ret.Add(address, adapter.GetPhysicalAddress().GetAddressBytes());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Utility.Debug.Log.TraceLog("[DoResolve] Exception: " + e.ToString());
            }

            return ret;
        }
        /// <summary>
        /// The byte-array form of GetIp4AndPhysicalAddressString: every unicast address of each
        /// hardware card in any state.
        /// </summary>
        public static Dictionary<string, byte[]> GetIp4AndPhysicalAddress()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                throw new Exception("None Network Available");
            }

            // Includes the addresses of hardware cards in any operational state.
            Dictionary<string, byte[]> ret = new Dictionary<string, byte[]>();

            // Retrieve the Name of HOST 
            string host = Dns.GetHostName();
            // This logs the host name, which the method does not otherwise use.
            Utility.Debug.Log.TraceLog("Using current host: " + host);

            try
            {
                var niQuery = from adapter in NetworkInterface.GetAllNetworkInterfaces()
                              where adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                                adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                              where adapter.Supports(NetworkInterfaceComponent.IPv4)
                              select adapter;

                foreach (var adapter in niQuery)
                {
                    if (HardwareNetworkCards.Contains(adapter.Id))
                    {
                        var unicastIPAddress = adapter.GetIPProperties().UnicastAddresses;
                        foreach (var item in unicastIPAddress)
                        {
                            var address = item.Address.ToString();
                            // GetAddressBytes is called once per address, so each value is fetched
                            // separately even when several keys belong to one card.
                            ret.Add(address, adapter.GetPhysicalAddress().GetAddressBytes());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Utility.Debug.Log.TraceLog("[DoResolve] Exception: " + e.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Logs detailed information for every adapter for diagnosis. The HardwareNetworkCards
        /// filter is not applied here.
        /// </summary>
        public static void ShowNetworkInterfaces()
        {
            // The global properties supply the host and domain names for the header line.
            IPGlobalProperties computerProperties = IPGlobalProperties.GetIPGlobalProperties();
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

            Utility.Debug.Log.TraceLog("Interface information for {0}.{1}     ", computerProperties.HostName, computerProperties.DomainName);
            // An empty or null array logs one line and returns before the per-adapter dump.
            if (nics == null || nics.Length < 1)
            {
                Utility.Debug.Log.TraceLog("  No network interfaces found.");
                return;
            }

            Utility.Debug.Log.TraceLog("  Number of interfaces .................... : {0}", nics.Length);
            foreach (NetworkInterface adapter in nics)
            {
                // Properties are read once per adapter and used both by ShowIPAddresses and by the
                // DNS lines below.
                IPInterfaceProperties properties = adapter.GetIPProperties();
                Utility.Debug.Log.TraceLog("");
                Utility.Debug.Log.TraceLog(adapter.Description);
                // A row of '=' as long as the description underlines it; a 20-character
                // description, for example, gets 20 '=' characters.
                Utility.Debug.Log.TraceLog(String.Empty.PadLeft(adapter.Description.Length, '='));
                Utility.Debug.Log.TraceLog("  ID ...................................... : {0}", adapter.Id);
                Utility.Debug.Log.TraceLog("  Interface type .......................... : {0}", adapter.NetworkInterfaceType);
                Utility.Debug.Log.TraceLog("  Physical Address ........................ : {0}", adapter.GetPhysicalAddress().ToString());
                Utility.Debug.Log.TraceLog("  Is receive only.......................... : {0}", adapter.IsReceiveOnly);
                Utility.Debug.Log.TraceLog("  Multicast................................ : {0}", adapter.SupportsMulticast);
                Utility.Debug.Log.TraceLog("  Operational status ...................... : {0}", adapter.OperationalStatus);

                // Ends up as IPv4, IPv6, "IPv4 IPv6" or empty, depending on which protocols the
                // adapter supports.
                string versions = "";

                // Create a display string for the supported IP versions.
                if (adapter.Supports(NetworkInterfaceComponent.IPv4))
                {
                    versions = "IPv4";
                }
                if (adapter.Supports(NetworkInterfaceComponent.IPv6))
                {
                    // The space goes in only after IPv4, so an adapter that supports only IPv6
                    // shows just IPv6.
                    if (versions.Length > 0)
                    {
                        versions += " ";
                    }
                    versions += "IPv6";
                }
                Utility.Debug.Log.TraceLog("  IP version .............................. : {0}", versions);
                // Addresses are logged before the loopback check, so loopback adapters still list
                // theirs.
                ShowIPAddresses(properties);

                // The following information is not useful for loopback adapters.
                if (adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    // Loopback adapters skip the DNS, IPv4, flag and statistics output that
                    // follows.
                    continue;
                }
                Utility.Debug.Log.TraceLog("  DNS suffix .............................. : {0}", properties.DnsSuffix);

                // GetIPv4Properties is read only for adapters that report IPv4 support.
                if (adapter.Supports(NetworkInterfaceComponent.IPv4))
                {
                    IPv4InterfaceProperties ipv4 = properties.GetIPv4Properties();
                    Utility.Debug.Log.TraceLog("  Index ............................. : {0}", ipv4.Index);
                    Utility.Debug.Log.TraceLog("  MTU ............................... : {0}", ipv4.Mtu);
                    Utility.Debug.Log.TraceLog("  APIPA active....................... : {0}", ipv4.IsAutomaticPrivateAddressingActive);
                    Utility.Debug.Log.TraceLog("  APIPA enabled...................... : {0}", ipv4.IsAutomaticPrivateAddressingEnabled);
                    Utility.Debug.Log.TraceLog("  Forwarding enabled................. : {0}", ipv4.IsForwardingEnabled);
                    Utility.Debug.Log.TraceLog("  Uses WINS ......................... : {0}", ipv4.UsesWins);

                    if (ipv4.UsesWins)
                    {
                        IPAddressCollection winsServers = properties.WinsServersAddresses;
                    }
                }

                // These lines run for every adapter that is not loopback, whether or not it
                // supports IPv4.
                Utility.Debug.Log.TraceLog("  DNS enabled ............................. : {0}", properties.IsDnsEnabled);
                Utility.Debug.Log.TraceLog("  Dynamically configured DNS .............. : {0}", properties.IsDynamicDnsEnabled);
                Utility.Debug.Log.TraceLog("  Receive Only ............................ : {0}", adapter.IsReceiveOnly);
                Utility.Debug.Log.TraceLog("  Multicast ............................... : {0}", adapter.SupportsMulticast);

                // Statistics come last and are logged only for adapters that are not loopback.
                ShowInterfaceStatistics(adapter);
                Utility.Debug.Log.TraceLog("");
            }
        }
        /// <summary>
        /// The "Forwarded" line actually prints BytesSent.
        /// </summary>
        private static void ShowInterfaceStatistics(NetworkInterface adapter)
        {
            // GetIPStatistics is read once, and that single snapshot feeds all four lines.
            IPInterfaceStatistics statistics = adapter.GetIPStatistics();
            Utility.Debug.Log.TraceLog("  Inbound Packet Data:");
            Utility.Debug.Log.TraceLog("      Received ............................ : {0}", statistics.BytesReceived);
            Utility.Debug.Log.TraceLog("      Forwarded ........................... : {0}", statistics.BytesSent);
            Utility.Debug.Log.TraceLog("      Outgoing Discarded ........................... : {0}", statistics.OutgoingPacketsDiscarded);
            Utility.Debug.Log.TraceLog("      Incoming Discarded ........................... : {0}", statistics.IncomingPacketsDiscarded);
        }

        /// <summary>
        /// Logs one adapter's DNS servers, then its anycast, multicast and unicast addresses. Each
        /// section is skipped when its collection is null, and the last three sections end with a
        /// blank line.
        /// </summary>
        public static void ShowIPAddresses(IPInterfaceProperties adapterProperties)
        {
            IPAddressCollection dnsServers = adapterProperties.DnsAddresses;
            if (dnsServers != null)
            {
                foreach (IPAddress dns in dnsServers)
                {
                    Utility.Debug.Log.TraceLog("  DNS Servers ............................. : {0}", dns.ToString());
                }
            }

            IPAddressInformationCollection anycastAddresses = adapterProperties.AnycastAddresses;
            if (anycastAddresses != null)
            {
                foreach (IPAddressInformation anycast in anycastAddresses)
                {
                    // A false flag prints as an empty string, so an address that is neither
                    // transient nor DNS eligible is followed only by spaces.
                    Utility.Debug.Log.TraceLog("  Anycast Address .......................... : {0} {1} {2}",
                        anycast.Address,
                        anycast.IsTransient ? "Transient" : "",
                        anycast.IsDnsEligible ? "DNS Eligible" : ""
                        );
                }
                Utility.Debug.Log.TraceLog("");
            }

            MulticastIPAddressInformationCollection multicastAddresses = adapterProperties.MulticastAddresses;
            if (multicastAddresses != null)
            {
                // The elements are typed as the base IPAddressInformation, which is enough for the
                // Address, IsTransient and IsDnsEligible values read here.
                foreach (IPAddressInformation multicast in multicastAddresses)
                {
                    Utility.Debug.Log.TraceLog("  Multicast Address ....................... : {0} {1} {2}",
                        multicast.Address,
                        multicast.IsTransient ? "Transient" : "",
                        multicast.IsDnsEligible ? "DNS Eligible" : ""
                        );
                }
                Utility.Debug.Log.TraceLog("");
            }

            UnicastIPAddressInformationCollection unicastAddresses = adapterProperties.UnicastAddresses;
            if (unicastAddresses != null)
            {
                // Custom pattern: weekday name, month name, two-digit day, four-digit year, and a
                // 12-hour time with an AM/PM designator, all in the current culture.
                string dateFormat = "dddd, MMMM dd, yyyy  hh:mm:ss tt";

                foreach (UnicastIPAddressInformation uniAddress in unicastAddresses)
                {
                    Utility.Debug.Log.TraceLog("  Unicast Address ......................... : {0}", uniAddress.Address);
                    Utility.Debug.Log.TraceLog("     Prefix Origin ........................ : {0}", uniAddress.PrefixOrigin);
                    Utility.Debug.Log.TraceLog("     Suffix Origin ........................ : {0}", uniAddress.SuffixOrigin);
                    Utility.Debug.Log.TraceLog("     Duplicate Address Detection .......... : {0}", uniAddress.DuplicateAddressDetectionState);

                    // The lifetime values are seconds counted from now. Adding them to the current
                    // UTC time gives an expiry moment, which is then shown in local time. For
                    // example, a lifetime of 3600 logs a time one hour from now.
                    DateTime dt = DateTime.UtcNow + TimeSpan.FromSeconds(uniAddress.AddressValidLifetime);
                    // ToLocalTime converts the UTC sum into the machine's time zone before
                    // formatting.
                    dt = dt.ToLocalTime();
                    Utility.Debug.Log.TraceLog("     Valid Life Time ...................... : {0}", dt.ToString(dateFormat, System.Globalization.CultureInfo.CurrentCulture));

                    // The same now-plus-seconds conversion is repeated for the preferred lifetime
                    // and the DHCP lease. UtcNow is read again each time, so the three base times
                    // can differ slightly.
                    dt = DateTime.UtcNow + TimeSpan.FromSeconds(uniAddress.AddressPreferredLifetime);
                    dt = dt.ToLocalTime();
                    Utility.Debug.Log.TraceLog("     Preferred life time .................. : {0}", dt.ToString(dateFormat, System.Globalization.CultureInfo.CurrentCulture));

                    dt = DateTime.UtcNow + TimeSpan.FromSeconds(uniAddress.DhcpLeaseLifetime);
                    dt = dt.ToLocalTime();
                    Utility.Debug.Log.TraceLog("     DHCP Leased Life Time ................ : {0}", dt.ToString(dateFormat, System.Globalization.CultureInfo.CurrentCulture));
                }
                Utility.Debug.Log.TraceLog("");
            }
        }

        /// <summary>
        /// A shorter dump that logs the type, physical address, receive-only flag and multicast
        /// flag of every adapter, without the ID, status or IP details of ShowNetworkInterfaces.
        /// </summary>
        public static void DisplayTypeAndAddress()
        {
            IPGlobalProperties computerProperties = IPGlobalProperties.GetIPGlobalProperties();
            // There is no empty-array check here; an empty array just produces the header line.
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

            Utility.Debug.Log.TraceLog("Interface information for {0}.{1}     ", computerProperties.HostName, computerProperties.DomainName);
            foreach (NetworkInterface adapter in nics)
            {
                IPInterfaceProperties properties = adapter.GetIPProperties();
                Utility.Debug.Log.TraceLog(adapter.Description);
                Utility.Debug.Log.TraceLog(String.Empty.PadLeft(adapter.Description.Length, '='));
                Utility.Debug.Log.TraceLog("  Interface type .......................... : {0}", adapter.NetworkInterfaceType);
                Utility.Debug.Log.TraceLog("  Physical Address ........................ : {0}", adapter.GetPhysicalAddress().ToString());
                Utility.Debug.Log.TraceLog("  Is receive only.......................... : {0}", adapter.IsReceiveOnly);
                Utility.Debug.Log.TraceLog("  Multicast................................ : {0}", adapter.SupportsMulticast);
                Utility.Debug.Log.TraceLog("");
            }
        }

        /// <summary>
        /// Logs every adapter's name, description, type, status and IP versions, with no address or
        /// statistics data.
        /// </summary>
        public static void ShowInterfaceSummary()
        {
            var interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface ni in interfaces)
            {
                Utility.Debug.Log.TraceLog("Name: {0}", ni.Name);
                Utility.Debug.Log.TraceLog(ni.Description);
                Utility.Debug.Log.TraceLog(String.Empty.PadLeft(ni.Description.Length, '='));
                Utility.Debug.Log.TraceLog("  Interface type .......................... : {0}", ni.NetworkInterfaceType);
                Utility.Debug.Log.TraceLog("  Operational status ...................... : {0}", ni.OperationalStatus);
                // Built by the same rule as in ShowNetworkInterfaces: IPv4, IPv6, both separated
                // by a space, or empty.
                string versions = "";

                // Create a display string for the supported IP versions.
                if (ni.Supports(NetworkInterfaceComponent.IPv4))
                {
                    versions = "IPv4";
                }
                if (ni.Supports(NetworkInterfaceComponent.IPv6))
                {
                    if (versions.Length > 0)
                    {
                        versions += " ";
                    }
                    versions += "IPv6";
                }
                Utility.Debug.Log.TraceLog("  IP version .............................. : {0}", versions);
                Utility.Debug.Log.TraceLog("");
            }
            // A final blank line follows the blank line written after each adapter.
            Utility.Debug.Log.TraceLog("");
        }

        /// <summary>
        /// Resolves the given name or address through DNS and logs each result's family and text,
        /// plus the scope id for IPv6. Resolution exceptions are logged rather than thrown.
        /// </summary>
        private static void IPAddresses(string server)
        {
            try
            {
                // GetHostEntry runs once, and the loop walks the returned AddressList in order.
                foreach (var tip in Dns.GetHostEntry(server).AddressList)
                {
                    Utility.Debug.Log.TraceLog("AddressFamily: " + tip.AddressFamily.ToString());

                    // The enum names are compared as text. AddressFamily.InterNetworkV6 and
                    // ProtocolFamily.InterNetworkV6 share the same name, so IPv6 addresses match
                    // here.
                    if (tip.AddressFamily.ToString() == ProtocolFamily.InterNetworkV6.ToString())
                    {
                        Utility.Debug.Log.TraceLog("Scope Id: " + tip.ScopeId.ToString());
                    }

                    Utility.Debug.Log.TraceLog("Address: " + tip.ToString());
                    // The address bytes go to the console rather than to the trace log, and they
                    // are written with no separator between them.
                    Console.Write("AddressBytes: ");

                    foreach (byte t in tip.GetAddressBytes())
                    {
                        Console.Write(t);
                    }

                    // This line break goes to TraceLog, not to the console, so it does not end the
                    // console line of byte digits.
                    Utility.Debug.Log.TraceLog("\r\n");
                }
            }
            catch (Exception ex)
            {
                Utility.Debug.Log.TraceLog("[DoResolve] Exception: " + ex.ToString());
            }
        }
        /// <summary>
        /// Logs whether sockets support IPv4 and IPv6, and the IPv6 constants only when IPv6 is
        /// supported. The IPv4 loopback check runs in either case.
        /// </summary>
        private static void IPAddressAdditionalInfo()
        {
            try
            {
                Utility.Debug.Log.TraceLog("\r\nSupportsIPv4: " + Socket.SupportsIPv4);
                Utility.Debug.Log.TraceLog("SupportsIPv6: " + Socket.SupportsIPv6);

                if (Socket.SupportsIPv6)
                {
                    Utility.Debug.Log.TraceLog("\r\nIPv6Any: " + IPAddress.IPv6Any);
                    Utility.Debug.Log.TraceLog("IPv6Loopback: " + IPAddress.IPv6Loopback);
                    Utility.Debug.Log.TraceLog("IPv6None: " + IPAddress.IPv6None);
                    // IsLoopback returns true for IPv6Loopback, and likewise for the IPv4 Loopback
                    // constant below.
                    Utility.Debug.Log.TraceLog("IsLoopback(IPv6Loopback): " + IPAddress.IsLoopback(IPAddress.IPv6Loopback));
                }

                Utility.Debug.Log.TraceLog("IsLoopback(Loopback): " + IPAddress.IsLoopback(IPAddress.Loopback));
            }
            catch (Exception ex)
            {
                // The prefix here differs from the [DoResolve] prefix used elsewhere, which tells
                // this method's failures apart in the log.
                Utility.Debug.Log.TraceLog("[IPAddresses] Exception: " + ex.ToString());
            }
        }
    }
}
