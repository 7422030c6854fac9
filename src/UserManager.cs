/*
 * Signs a customer in against a REST login endpoint, fetches that customer's record with the
 * returned token, and copies the record into the application's saved settings. GetCustomer drives
 * the flow: it posts a Login body through CreateAndSendRequest, reads the token and user from the
 * Root reply, posts a LoginGetCustomer body to the second endpoint, and copies the Root2 customer
 * into a SettingsAWS.Customer with PopulateOrder. On start-up, SetDefaults then writes that record
 * into Properties.Settings.Default, which GetScannerIDStart, UpdateOrderID and RemoveDefaults also
 * read or reset. Failures are shown in message boxes and reach callers as a null customer or
 * false. SaveLocal separately writes a Backup object as JSON to a per-user folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using System.Text;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using System.Runtime.CompilerServices;

namespace QuaviRio
{
    /// <summary>
    /// Instance state is limited to read-only fields. The HttpClient is static, so all instances
    /// share one client, and lasting state lives in Properties.Settings.Default.
    /// </summary>
    public class UserManager
    {

        /// <summary>
        /// File name that SaveLocal joins to LocalScanFolder.
        /// </summary>
        public readonly string userFilename = "user.json";
        /// <summary>
        /// Endpoint for the second request in GetCustomer, which carries the token from the login
        /// reply.
        /// </summary>
        public readonly string RestServer_getCustomer = "https://orders-api.example/db_api/getcustomer";
        /// <summary>
        /// Endpoint for the first request in GetCustomer; its reply is deserialized as Root.
        /// </summary>
        public readonly string RestServer_Login = "https://orders-api.example/db_api/login";
        /// <summary>
        /// Shared by every call and instance; CreateAndSendRequest waits on it synchronously.
        /// </summary>
        static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Resolved once per instance to a subfolder of the current user's local application data
        /// directory; SaveLocal creates it when it is missing.
        /// </summary>
        public readonly string LocalScanFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "cadmedscan");
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveLocal(Backup user)
        {
            Console.WriteLine(LocalScanFolder);
            // Created only when absent, and CreateDirectory also creates any missing parent
            // folders.
            if (!Directory.Exists(LocalScanFolder))
            {
                Directory.CreateDirectory(LocalScanFolder);
            }
            string json = JsonConvert.SerializeObject(user, Formatting.Indented);
            // WriteAllText replaces an earlier user.json in full rather than merging with it.
            File.WriteAllText(Path.Combine(LocalScanFolder, userFilename), json);
        }
        /// <summary>
        /// Posts one JSON body to address and returns the response body text whatever the HTTP
        /// status code, so callers must detect errors from the content. Only one payload is sent:
        /// log wins when both are given, and when both are null the body is an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string CreateAndSendRequest(Login log, LoginGetCustomer getCust, string address)
        {
            string json = "";
            if (log != null)
            {
                json = JsonConvert.SerializeObject(log, Formatting.Indented);
            }
            else if (getCust != null)
            {
                json = JsonConvert.SerializeObject(getCust, Formatting.Indented);
            }

            // The content type tells the server to parse the body as UTF-8 JSON.
            var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
            try
            {
                var task = client.PostAsync(address, content);
                // GetAwaiter().GetResult() blocks the calling thread until both the send and the
                // body read finish, and surfaces the original exception rather than an
                // AggregateException.
                return task.GetAwaiter().GetResult().Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
            catch (TaskCanceledException Ex)
            {
                // HttpClient reports a timeout as TaskCanceledException; rewrapping it as
                // HttpRequestException lets the catch in GetCustomer show it to the user.
                throw new HttpRequestException(Ex.Message, Ex);
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }

        /// <summary>
        /// Runs the two-step login and customer fetch with the CustomerLogin and CustomerPassword
        /// settings. Returns the filled customer on success or null on any handled failure; with
        /// onStartUp true it also writes the customer into settings through SetDefaults before
        /// returning.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SettingsAWS.Customer GetCustomer(bool onStartUp)
        {
            Console.WriteLine("GET CUSTOMER");
            Login log = new Login();
            LoginGetCustomer logCust = new LoginGetCustomer();
            // Starts empty and is returned only after PopulateOrder fills it, because every
            // failure path returns null.
            SettingsAWS.Customer cust = new SettingsAWS.Customer();
            log.username = Properties.Settings.Default.CustomerLogin;
            log.password = Properties.Settings.Default.CustomerPassword;
            bool success = false;
            // Only HttpRequestException, including timeouts rewrapped by CreateAndSendRequest, and
            // WebException are caught below; other exceptions, such as JSON parsing errors,
            // propagate to the caller.
            try
            {

                var root = JsonConvert.DeserializeObject<Root>(CreateAndSendRequest(log, null, RestServer_Login));
                // A null message counts as a successful login; any message text is treated as the
                // server's error and shown instead.
                if (root.message == null)
                {
                    logCust.token = root.token;
                    logCust.username = root.user.username;
                    logCust.userid = root.user.userid;
                    // The token, username and userid from the login reply authorize the customer
                    // request.
                    var json = CreateAndSendRequest(null, logCust, RestServer_getCustomer);
                    var cst = JsonConvert.DeserializeObject<Root2>(json);
                    if (cst == null || cst.customer == null)
                    {
                        // Shows the reply's message when there is one, otherwise the raw response
                        // text, e.g. for a JSON reply that has neither a message nor a customer.
                        MessageBox.Show(cst?.message ?? json, "Error", MessageBoxButtons.OK);
                    }
                    else
                    {
                        cust = PopulateOrder(cst, cust);
                        success = true;
                    }
                }
                else
                {
                    MessageBox.Show(root.message, "Error", MessageBoxButtons.OK);
                }
            }
            catch (HttpRequestException Ex)
            {
                success = false;
                MessageBox.Show(Ex.Message, "General exception thrown", MessageBoxButtons.OK);
            }
            catch (System.Net.WebException Ex)
            {
                success = false;
                MessageBox.Show(Ex.ToString(), "General exception thrown", MessageBoxButtons.OK);
            }
            // Both success branches return the same customer; only start-up calls also save it
            // into settings, and any failure yields null.
            if (success & onStartUp)
            {
                SetDefaults(cust);
                return cust;
            }
            else if (success & !onStartUp)
            {
                return cust;
            }
            else { return null; }
        }

        /// <summary>
        /// Copies the customer section of the getcustomer reply into o and returns o itself, not a
        /// copy. Messages goes into a new list, so later edits to one list leave the other alone,
        /// while AWSkeys, CurrentOrderNumber and ServerKeys are assigned by reference and stay
        /// shared with the reply object. i.customer is read without a null check; GetCustomer
        /// checks it before calling.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SettingsAWS.Customer PopulateOrder(Root2 i, SettingsAWS.Customer o)
        {
            o.CustomerID = i.customer.CustomerID;
            o.ClinicID = i.customer.ClinicID;
            o.ClinicName = i.customer.ClinicName;
            List<string> messages = new List<string>();
            // AddRange throws ArgumentNullException when the reply has no Messages array.
            messages.AddRange(i.customer.Messages);
            o.Messages = messages;
            o.AWSkeys = i.customer.AWSkeys;
            o.OrderTable = i.customer.OrderTable;
            o.OrderBucket = i.customer.OrderBucket;
            o.AWSregion = i.customer.AWSregion;
            o.CustomerName = i.customer.CustomerName;
            o.Vendor = i.customer.Vendor;
            o.DesignFolderPath = i.customer.DesignFolderPath;
            o.DesignServer = i.customer.DesignServer;
            o.CurrentOrderNumber = i.customer.CurrentOrderNumber;
            o.ServerKeys = i.customer.ServerKeys;
            return o;
        }

        /// <summary>
        /// Sets one scanner's order counter to newOrderID and sends the whole CurrentOrderNumber
        /// map to the database. It first fetches a fresh customer without touching settings, so the
        /// change starts from the server's current counters; if that fetch fails, it returns false
        /// before changing anything.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task<bool> UpdateOrderID(int customerID, int scanner, int newOrderID, SettingsAWS.DBSetup CustDB)
        {
            SettingsAWS.Customer cust = GetCustomer(false);
            if (cust == null) { return false; }
            // Assigned in memory only; nothing here calls Save, and on success SetDefaults
            // overwrites this value and saves.
            Properties.Settings.Default.OrderID = newOrderID.ToString(); ;
            // The indexer adds the scanner key when absent and replaces it otherwise, e.g. {1: 40,
            // 2: 17} with scanner 2 and newOrderID 18 becomes {1: 40, 2: 18}.
            cust.CurrentOrderNumber[scanner] = newOrderID;
            var s = DatabaseAWS.CurrentOrderNumberToAttributeValueUpdate(cust.CurrentOrderNumber);
            var success = await DatabaseAWS.UpdateCustomer(customerID, s, CustDB);
            if (success)
            {
                // Fetches again and saves the customer so settings match the stored counters; the
                // OrderID setting then comes from the scanner in the ScannerID setting, which is
                // not necessarily the scanner argument.
                GetCustomer(true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the scanner number from the ScannerID setting, or 1 when IsNullOrEmpty is true
        /// for it. int.Parse throws FormatException for text such as "A1" and OverflowException for
        /// numbers outside the Int32 range.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetScannerIDStart()
        {
            if (Properties.Settings.Default.ScannerID.IsNullOrEmpty()) { return 1; }
            else { return int.Parse(Properties.Settings.Default.ScannerID); }
        }

        /// <summary>
        /// Blanks every setting that SetDefaults fills except Cadmedorder, which stays as it is,
        /// and also clears ScannerID and the stored login credentials. It then calls Save so the
        /// reset lasts past a restart.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveDefaults()
        {
            Properties.Settings.Default.OrderID = "";
            Properties.Settings.Default.DesignServer = "";
            Properties.Settings.Default.ClinicUserID = "";
            Properties.Settings.Default.FileServer = "";
            Properties.Settings.Default.awsKey = "";
            Properties.Settings.Default.awsSecretKey = "";
            Properties.Settings.Default.awsRegion = "";
            Properties.Settings.Default.CustomerLogin = "";
            Properties.Settings.Default.CustomerPassword = "";
            Properties.Settings.Default.OrderTable = "";
            Properties.Settings.Default.Webb = false;
            Properties.Settings.Default.ScannerID = "";
            Properties.Settings.Default.CustomerID = "";
            Properties.Settings.Default.DesignFolder = "";
            Properties.Settings.Default.QuavirioServerUser = "";
            Properties.Settings.Default.QuavirioServerPw = "";
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Writes the fetched customer into the settings and saves them with a single Save call at
        /// the end, so an exception part-way leaves the earlier assignments changed in memory but
        /// unsaved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDefaults(SettingsAWS.Customer customer)
        {
            
            Properties.Settings.Default.CustomerID = customer.CustomerID.ToString();
            Properties.Settings.Default.Webb = true;
            // Looks up the counter for the scanner from GetScannerIDStart; a missing key throws
            // KeyNotFoundException, e.g. ScannerID "3" with counters only for 1 and 2.
            Properties.Settings.Default.OrderID = customer.CurrentOrderNumber[GetScannerIDStart()].ToString();
            Properties.Settings.Default.DesignServer = customer.DesignServer;
            Properties.Settings.Default.ClinicUserID = customer.ClinicID.ToString();
            Properties.Settings.Default.FileServer = customer.OrderBucket;
            // Takes the values of the first and last AWSkeys entries in the dictionary's
            // enumeration order; with a single entry both settings get the same value, and an
            // empty dictionary makes First throw.
            Properties.Settings.Default.awsKey = customer.AWSkeys.First().Value;
            Properties.Settings.Default.awsSecretKey = customer.AWSkeys.Last().Value;
            Properties.Settings.Default.awsRegion = customer.AWSregion;
            Properties.Settings.Default.OrderTable = customer.OrderTable;
            Properties.Settings.Default.Cadmedorder = true;
            Properties.Settings.Default.DesignFolder = customer.DesignFolderPath;
            // ServerKeys must hold both a "username" and a "password" key, or the indexer throws
            // KeyNotFoundException.
            Properties.Settings.Default.QuavirioServerUser = customer.ServerKeys["username"];
            Properties.Settings.Default.QuavirioServerPw = customer.ServerKeys["password"];
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Shape of the login reply: GetCustomer treats a non-null message as an error and
        /// otherwise reads user and token.
        /// </summary>
        public class Root
        {
            private string message1;
            private User user1;
            private string token1;

            public string message
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => message1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => message1 = value;
            }
            public User user
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => user1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => user1 = value;
            }
            public string token
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => token1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => token1 = value;
            }
        }

        /// <summary>
        /// User block inside the login reply; username and userid are passed on in the customer
        /// request.
        /// </summary>
        public class User
        {

            private string username1;
            private string name1;
            private int userid1;
            public string username
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => username1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => username1 = value;
            }
            public string name
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => name1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => name1 = value;
            }
            public int userid
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => userid1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => userid1 = value;
            }
        }

        /// <summary>
        /// Body of the login request, serialized by CreateAndSendRequest with these lowercase
        /// property names as the JSON keys.
        /// </summary>
        public class Login
        {
            private string username1;
            private string password1;

            public string username
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => username1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => username1 = value;
            }
            public string password
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => password1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => password1 = value;
            }
        }

        /// <summary>
        /// Body of the customer request, filled from the token and user of the login reply.
        /// </summary>
        public class LoginGetCustomer
        {
            private string username1;
            private int userid1;
            private string token1;

            public string username
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => username1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => username1 = value;
            }
            public int userid
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => userid1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => userid1 = value;
            }
            public string token
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => token1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => token1 = value;
            }
        }

        /// <summary>
        /// Holds a user name, password and customer ID under PascalCase property names.
        /// </summary>
        public class LoginUser
        {
            private string UserName1;
            private string Password1;
            private int CustomerID1;
            public string UserName
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => UserName1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => UserName1 = value;
            }
            public string Password
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => Password1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => Password1 = value;
            }
            public int CustomerID
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => CustomerID1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => CustomerID1 = value;
            }
        }

        /// <summary>
        /// Customer section of the getcustomer reply, which PopulateOrder copies into a
        /// SettingsAWS.Customer. CurrentOrderNumber maps scanner numbers to order counters, as
        /// UpdateOrderID and SetDefaults index it.
        /// </summary>
        public class Customer
        {

            private string Vendor1;
            private int ClinicID1;
            private string OrderBucket1;
            private string DesignServer1;
            private string OrderTable1;
            private string AWSregion1;
            private int CustomerID1;
            private Dictionary<int, int> CurrentOrderNumber1;
            private string ClinicName1;
            private List<string> Messages1;
            private string DesignFolderPath1;
            private string CustomerName1;
            private Dictionary<string, string> AWSkeys1;
            private Dictionary<string, string> ServerKeys1;
            public string Vendor
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => Vendor1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => Vendor1 = value;
            }
            public int ClinicID
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => ClinicID1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => ClinicID1 = value;
            }
            public string OrderBucket
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => OrderBucket1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => OrderBucket1 = value;
            }
            public string DesignServer
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => DesignServer1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => DesignServer1 = value;
            }
            public string OrderTable
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => OrderTable1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => OrderTable1 = value;
            }
            public string AWSregion
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => AWSregion1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => AWSregion1 = value;
            }

            public int CustomerID
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => CustomerID1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => CustomerID1 = value;
            }
            public Dictionary<int, int> CurrentOrderNumber
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => CurrentOrderNumber1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => CurrentOrderNumber1 = value;
            }
            public string ClinicName
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => ClinicName1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => ClinicName1 = value;
            }
            public List<string> Messages
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => Messages1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => Messages1 = value;
            }
            public string DesignFolderPath
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => DesignFolderPath1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => DesignFolderPath1 = value;
            }
            public string CustomerName
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => CustomerName1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => CustomerName1 = value;
            }
            public Dictionary<string, string> AWSkeys
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => AWSkeys1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => AWSkeys1 = value;
            }
            public Dictionary<string, string> ServerKeys
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => ServerKeys1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => ServerKeys1 = value;
            }
        }

        /// <summary>
        /// Shape of the getcustomer reply; this file reads only message, shown on failure, and
        /// customer.
        /// </summary>
        public class Root2
        {
            private bool verified1;
            private string message1;
            private string username1;
            private int userid1;
            private string token1;
            private Customer customer1;
            public bool verified
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => verified1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => verified1 = value;
            }
            public string message
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => message1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => message1 = value;
            }
            public string username
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => username1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => username1 = value;
            }
            public int userid
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => userid1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => userid1 = value;
            }
            public string token
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => token1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => token1 = value;
            }
            public Customer customer
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => customer1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => customer1 = value;
            }
        }

        /// <summary>
        /// Bundle that SaveLocal serializes, pairing a settings customer with both request bodies;
        /// Newtonsoft writes each property under its own name, null ones included, with its default
        /// settings.
        /// </summary>
        public class Backup
        {
            private QuaviRio.Utility.Data.SettingsAWS.Customer customer1;
            private UserManager.Login login1;
            private UserManager.LoginGetCustomer LoginGetCustomer1;
            public QuaviRio.Utility.Data.SettingsAWS.Customer customer
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => customer1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => customer1 = value;
            }
            public UserManager.Login login
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => login1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => login1 = value;
            }
            public UserManager.LoginGetCustomer LoginGetCustomer
            {
                [MethodImpl(MethodImplOptions.NoInlining)]get => LoginGetCustomer1;
                [MethodImpl(MethodImplOptions.NoInlining)]set => LoginGetCustomer1 = value;
            }
        }
    }


}
