// Stand-in for the Backendless service and its .NET SDK: only the members PIG calls. The licence
// server refuses every call, sign-in refuses, user data finds no one, and files are kept by the
// server at Backendless.URL (stubs/BackendlessServer).
using System.Collections.Generic;
using PIGBackendless.Exception;
using PIGBackendless.Service;

namespace PIGBackendless
{
    public static class Backendless
    {
        public static string URL { get; set; }
        internal static string AppId { get; private set; }
        internal static string APIKey { get; private set; }

        public static CustomService CustomService { get; private set; }
        public static UserService UserService { get; private set; }
        public static PersistenceService Data { get; private set; }
        public static PersistenceService Persistence { get; private set; }

        public static void InitApp(string applicationId, string apiKey)
        {
            AppId = applicationId;
            APIKey = apiKey;
            CustomService = new CustomService();
            UserService = new UserService();
            Persistence = new PersistenceService();
            Data = Persistence;
        }
    }

    public class BackendlessUser
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public string ObjectId
        {
            get { return GetProperty("objectId") as string; }
        }

        public string Email
        {
            get { return GetProperty("email") as string; }
            set { AddProperty("email", value); }
        }

        public string Password
        {
            get { return GetProperty("password") as string; }
            set { AddProperty("password", value); }
        }

        public void AddProperty(string key, object value)
        {
            properties[key] = value;
        }

        public object GetProperty(string key)
        {
            object value;
            return properties.TryGetValue(key, out value) ? value : null;
        }
    }
}

namespace PIGBackendless.Exception
{
    /// <summary>
    /// What an asynchronous call hands its error handler; no call of this stand-in fails that way.
    /// </summary>
    public class BackendlessFault
    {
    }

    public class BackendlessException : System.Exception
    {
        public BackendlessException(string faultCode, string message) : base(message)
        {
            FaultCode = faultCode;
        }

        public string FaultCode { get; }
    }
}

namespace PIGBackendless.Async
{
    public class AsyncCallback<T>
    {
        /// <summary>
        /// No call of this stand-in fails, so the error handler is never called.
        /// </summary>
        public AsyncCallback(System.Action<T> responseHandler, System.Action<BackendlessFault> errorHandler)
        {
            ResponseHandler = responseHandler;
        }

        internal System.Action<T> ResponseHandler { get; }
    }
}
