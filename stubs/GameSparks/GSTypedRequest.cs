// Stand-in for the GameSparks SDK's request/response bases (GameSparks.Api): Send answers at once from the store (GS.Run) and runs the callback before it returns.
using System;
using System.Text.Json.Nodes;
using GameSparks.Core;

namespace GameSparks.Api
{
    public abstract class GSTypedResponse
    {
        public GSData Errors { get; internal set; }
        public bool HasErrors { get { return Errors != null; } }
    }

    public abstract class GSTypedRequest<TRequest, TResponse> where TRequest : GSTypedRequest<TRequest, TResponse> where TResponse : GSTypedResponse, new()
    {
        // Fills the response for this device's account (null only for an authentication) and returns the errors, or null.
        internal abstract JsonObject Answer(JsonObject store, JsonObject account, TResponse response);

        public void Send(Action<TResponse> callback)
        {
            var response = new TResponse();
            JsonObject errors = GS.Run((store) =>
            {
                var account = store["players"][UnityEngine.SystemInfo.deviceUniqueIdentifier] as JsonObject;
                if (account == null && !(this is Requests.DeviceAuthenticationRequest))
                {
                    return Error("authentication", "NOTAUTHORIZED");
                }
                return Answer(store, account, response);
            });
            if (errors != null)
            {
                response.Errors = new GSData(errors);
            }
            callback?.Invoke(response);
        }

        internal static JsonObject Error(string key, string value)
        {
            return new JsonObject { [key] = value };
        }
    }
}
