// Stand-in for the home-automation cloud API (a server that commands hubs and devices). It serves
// the requests that 003_HomeboyInsteon sends, from an account data file, and carries each device
// and scene command out on in-memory device state.
using System.Globalization;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace InsteonCloud
{
    public sealed class CloudServer : IDisposable
    {
        readonly JObject data;
        readonly HttpListener listener = new HttpListener();
        readonly object gate = new object();
        readonly Dictionary<string, Session> accessTokens = new Dictionary<string, Session>();
        readonly Dictionary<string, Session> refreshTokens = new Dictionary<string, Session>();
        readonly List<JObject> commands = new List<JObject>();

        class Session
        {
            public JObject User;
            public string ClientId;
        }

        public CloudServer(string dataFile)
        {
            data = JObject.Parse(File.ReadAllText(dataFile));
        }

        public string ApiUrl { get; private set; }

        public void Start(int port)
        {
            ApiUrl = $"http://127.0.0.1:{port}/api/v2/";
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(Loop);
        }

        public void Dispose()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(context));
            }
        }

        void Serve(HttpListenerContext context)
        {
            int status;
            JToken body;
            try
            {
                string text = new StreamReader(context.Request.InputStream).ReadToEnd();
                lock (gate)
                {
                    (status, body) = Handle(context.Request, text);
                }
            }
            catch (Exception ex)
            {
                (status, body) = (400, new JObject { ["error"] = ex.Message });
            }

            var bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        static (int, JToken) Error(int status, string message) => (status, new JObject { ["error"] = message });

        (int, JToken) Handle(HttpListenerRequest request, string text)
        {
            string path = request.Url.AbsolutePath;
            if (!path.StartsWith("/api/v2/")) return Error(404, "not found");
            path = path.Substring("/api/v2/".Length).TrimEnd('/');

            if (path == "oauth2/token" && request.HttpMethod == "POST")
                return Token(JObject.Parse(text));

            var session = Authenticate(request);
            if (session == null) return Error(401, "not authenticated");

            var houseIds = session.User["HouseIDs"].Values<int>().ToHashSet();
            var parts = path.Split('/');
            if (request.HttpMethod == "GET")
            {
                switch (parts[0])
                {
                    case "houses" when parts.Length == 1:
                        return List("HouseList", houseIds);
                    case "rooms" when parts.Length == 1:
                        return List("RoomList", houseIds);
                    case "devices" when parts.Length == 1:
                        return List("DeviceList", houseIds);
                    case "scenes" when parts.Length == 1:
                        return List("SceneList", houseIds);
                    case "devices" when parts.Length == 2:
                        return One(Find("DeviceList", "DeviceID", parts[1], houseIds));
                    case "scenes" when parts.Length == 2:
                        return One(Find("SceneList", "SceneID", parts[1], houseIds));
                    case "commands" when parts.Length == 2:
                        return (200, commands.FirstOrDefault(c => (string)c["id"] == parts[1])
                                     ?? new JObject { ["id"] = parts[1], ["status"] = "failed" });
                }
            }
            else if (request.HttpMethod == "POST" && path == "commands")
            {
                return (200, Command(JObject.Parse(text), houseIds));
            }

            return Error(404, "not found");
        }

        (int, JToken) Token(JObject body)
        {
            Session session = null;
            string clientId = (string)body["client_id"];
            bool knownClient = data["ClientIds"].Values<string>().Contains(clientId);
            if ((string)body["grant_type"] == "password" && knownClient)
            {
                var user = data["Users"].Children<JObject>().FirstOrDefault(u =>
                    string.Equals((string)u["Email"], (string)body["username"], StringComparison.OrdinalIgnoreCase) &&
                    (string)u["Password"] == (string)body["password"]);
                if (user != null) session = new Session { User = user, ClientId = clientId };
            }
            else if ((string)body["grant_type"] == "refresh_token" && knownClient &&
                     refreshTokens.TryGetValue((string)body["refresh_token"] ?? "", out var old) && old.ClientId == clientId)
            {
                refreshTokens.Remove((string)body["refresh_token"]);
                session = old;
            }

            if (session == null) return Error(401, "invalid_grant");

            string access = Guid.NewGuid().ToString("N"), refresh = Guid.NewGuid().ToString("N");
            // Issued tokens stay valid until the process stops, because nothing here removes them
            // after the expires_in seconds it reports. An OAuth 2.0 server treats expires_in as
            // the access token's lifetime.
            accessTokens[access] = session;
            refreshTokens[refresh] = session;
            return (200, new JObject
            {
                ["access_token"] = access,
                ["refresh_token"] = refresh,
                ["token_type"] = "Bearer",
                ["expires_in"] = 7200
            });
        }

        Session Authenticate(HttpListenerRequest request)
        {
            string authorization = request.Headers["Authorization"] ?? "";
            string authentication = request.Headers["Authentication"] ?? "";
            if (!authorization.StartsWith("Bearer ") ||
                !accessTokens.TryGetValue(authorization.Substring(7), out var session))
                return null;
            return authentication == "APIKEY " + session.ClientId ? session : null;
        }

        (int, JToken) List(string name, HashSet<int> houseIds)
        {
            var items = data[name].Children<JObject>().Where(x => houseIds.Contains((int)x["HouseID"])).Select(Public);
            return (200, new JObject { [name] = new JArray(items) });
        }

        JObject Find(string list, string idName, string id, HashSet<int> houseIds) =>
            data[list].Children<JObject>().FirstOrDefault(x => (string)x[idName] == id && houseIds.Contains((int)x["HouseID"]));

        static (int, JToken) One(JObject item) => item == null ? Error(404, "not found") : (200, Public(item));

        /// <summary>A device's in-memory State stays on the server.</summary>
        static JObject Public(JObject item)
        {
            var copy = (JObject)item.DeepClone();
            copy.Remove("State");
            return copy;
        }

        JObject Command(JObject message, HashSet<int> houseIds)
        {
            var record = new JObject
            {
                ["id"] = commands.Count + 1,
                ["command"] = message,
                ["status"] = "failed"
            };
            commands.Add(record);

            JObject response = message["device_id"] != null
                ? DeviceCommand(message, Find("DeviceList", "DeviceID", (string)message["device_id"], houseIds))
                : SceneCommand(message, Find("SceneList", "SceneID", (string)message["id"], houseIds), houseIds);
            if (response != null)
            {
                record["status"] = "succeeded";
                record["response"] = response;
            }

            return new JObject { ["id"] = record["id"], ["status"] = "pending" };
        }

        JObject SceneCommand(JObject message, JObject scene, HashSet<int> houseIds)
        {
            string command = (string)message["command"];
            if (scene == null || (command != "on" && command != "off")) return null;
            foreach (var member in scene["DeviceList"].Children<JObject>())
            {
                var device = Find("DeviceList", "DeviceID", (string)member["DeviceID"], houseIds);
                if (device != null)
                    State(device)["level"] = command == "on" ? (int)member["OnLevel"] * 100 / 255 : 0;
            }
            return new JObject();
        }

        static JObject State(JObject device)
        {
            if (device["State"] is not JObject state) device["State"] = state = new JObject { ["level"] = 0 };
            return state;
        }

        static float Temp(JObject message) => float.Parse((string)message["temp"], CultureInfo.InvariantCulture);

        /// <summary>
        /// Carries a device command out on the device's state and answers with that state, or null
        /// when the device is unknown or the command does not fit its category.
        /// </summary>
        static JObject DeviceCommand(JObject message, JObject device)
        {
            if (device == null) return null;
            var state = State(device);
            int devCat = (int)device["DevCat"], subCat = (int)device["SubCat"];
            bool switched = devCat == 1 || devCat == 2, fan = devCat == 1 && subCat == 46, thermostat = devCat == 5;
            string command = (string)message["command"];
            string mode = (string)state["mode"];

            switch (command)
            {
                case "get_status":
                    break;
                case "on" when switched:
                    state["level"] = Math.Clamp((int?)message["level"] ?? 100, 0, 100);
                    break;
                case "off" when switched:
                    state["level"] = 0;
                    break;
                case "get_fan_speed" when fan:
                    break;
                case "fan" when fan && message["speed"] != null:
                    string speed = (string)message["speed"];
                    if (speed != "off" && speed != "low" && speed != "med" && speed != "high") return null;
                    state["speed"] = speed;
                    break;
                case "fan" when thermostat:
                case "humidity" when thermostat:
                case "setpoints" when thermostat:
                case "mode" when thermostat:
                    break;
                case "temp" when thermostat:
                    state["temp"] = state["ambient"];
                    break;
                case "temp_up" when thermostat:
                case "temp_down" when thermostat:
                    float step = command == "temp_up" ? Temp(message) : -Temp(message);
                    if (mode == "cool" || mode == "auto") state["cool_point"] = (float)state["cool_point"] + step;
                    if (mode == "heat" || mode == "auto") state["heat_point"] = (float)state["heat_point"] + step;
                    state["temp"] = mode == "heat" ? state["heat_point"] : state["cool_point"];
                    break;
                case "set_cool_to" when thermostat:
                    state["cool_point"] = Temp(message);
                    break;
                case "set_heat_to" when thermostat:
                    state["heat_point"] = Temp(message);
                    break;
                case "all_off" when thermostat:
                case "cool" when thermostat:
                case "heat" when thermostat:
                case "auto" when thermostat:
                    state["mode"] = command;
                    break;
                case "fan_on" when thermostat:
                case "fan_auto" when thermostat:
                    state["fan"] = command;
                    break;
                default:
                    return null;
            }

            var response = (JObject)state.DeepClone();
            if (state["humidity"] != null) response["humidity"] = (string)state["humidity"] + "%";
            return response;
        }
    }
}
