/*
 * Posts device commands to the API's commands endpoint and later reads each command's outcome by
 * its id. A send reports the command id only when the server marks it pending, otherwise -1; a
 * read returns the response payload only once the status is "succeeded", otherwise null, so
 * callers poll the read until it succeeds. Message, Response and Command mirror the JSON the
 * endpoint returns.
 */
using Homeboy.Insteon.Exceptions;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Homeboy.Insteon.Services
{
    public class CommandService : BaseService, ICommandService
    {
        protected IHttpClientBuilder _httpClientBuilder;

        public CommandService(IHttpClientBuilder httpClientBuilder, string clientId, string apiUrl)
        {
            _httpClientBuilder = httpClientBuilder;
            _clientId = clientId;
            _apiUrl = apiUrl;
        }

        public async Task<int> SendCommandRequestAsync (int deviceId, string content)
        {
            try
            {
                // -1 is the sentinel returned whenever the server does not report the command as
                // pending.
                int commandId = -1;

                var url = $"{_apiUrl}commands";
                var request = new HttpRequestMessage(HttpMethod.Post, url);
                // The caller supplies the full JSON body, device id included; the deviceId
                // argument is not added to it here.
                request.Content = new StringContent(content, Encoding.UTF8, "application/json");

                
                var httpClient = _httpClientBuilder.BuildAuthenticatedClient();
                var response = await httpClient.SendAsync(request);
                httpClient.Dispose();

                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    throw new NotAuthenticatedException();

                if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                    throw new NotConnectedException();

                var result = JsonConvert.DeserializeObject<Message>((await response.Content.ReadAsStringAsync()));

                // The comparison is case-insensitive, so "Pending" also counts; any other status,
                // even an immediate "succeeded", gives -1, and a missing status throws a
                // NullReferenceException.
                if (result.status.ToLower() == "pending")
                {
                    commandId = result.id;
                }

                return commandId;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public async Task<Response> GetCommandResponseAsync (int commandId)
        {
            try
            {
                var result = JsonConvert.DeserializeObject<Message>(await GetJsonResultAsync(_httpClientBuilder, $"{_apiUrl}commands/{commandId}"));

                // Unlike the pending check in the send method, Succeeded compares
                // case-sensitively, so only the exact lowercase "succeeded" returns a payload.
                if (result.Succeeded)
                {
                    return result.response;
                }

                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }

    /// <summary>
    /// Command record as the endpoint returns it: id, status string, result payload and the echoed
    /// command.
    /// </summary>
    public class Message
    {
        public int id { get; set; }
        public string status { get; set; }
        public Response response { get; set; }

        public Command command { get; set; }

        public bool Succeeded
        {
            get
            {
                // A null status makes Equals throw a NullReferenceException rather than return
                // false.
                if (!status.Equals("succeeded"))
                    return false;

                return true;
            }
        }

        public bool Pending
        {
            get
            {
                if (!status.Equals("pending"))
                    return false;

                return true;
            }
        }
    }

    /// <summary>
    /// One payload type covers every command kind; fields a given command does not return keep
    /// their defaults of 0 or null.
    /// </summary>
    public class Response
    {
        public int level { get; set; }
        public string speed { get; set; }
        public string mode { get; set; }
        public float temp { get; set; }
        public float cool_point { get; set; }
        public float heat_point { get; set; }
        public float ambient { get; set; }
        public string unit { get; set; }
        public string fan { get; set; }
        public string humidity { get; set; }
    }

    public class Command
    {
        public string command { get; set; }
        public int device_id { get; set; }
    }
}
