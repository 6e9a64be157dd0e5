// Stand-in for the Backendless service and its .NET SDK: the services PIG reaches through
// Backendless, with only the members PIG calls.
using System.Collections.Generic;
using System.Net;
using PIGBackendless.Async;
using PIGBackendless.Data;
using PIGBackendless.Exception;
using PIGBackendless.Persistence;

namespace PIGBackendless.Service
{
    /// <summary>
    /// The licence server and the other custom services: every call is refused.
    /// </summary>
    public class CustomService
    {
        public T Invoke<T>(string serviceName, string method, object[] arguments)
        {
            throw new BackendlessException("503", "The service " + serviceName + "." + method + " is not available: this backend is a stand-in and grants nothing.");
        }
    }

    public class UserService
    {
        public BackendlessUser Login(string login, string password)
        {
            throw new BackendlessException("3003", "Invalid login or password.");
        }

        public BackendlessUser Register(BackendlessUser user)
        {
            return user;
        }

        public void RestorePassword(string login)
        {
        }
    }

    public class PersistenceService
    {
        public IDataStore<T> Of<T>()
        {
            return new DataStore<T>();
        }

        /// <summary>
        /// Keeps nothing and answers as a completed save does.
        /// </summary>
        public void Save<T>(T entity, AsyncCallback<T> callback)
        {
            callback?.ResponseHandler?.Invoke(entity);
        }

        private class DataStore<T> : IDataStore<T>
        {
            public IList<T> Find(DataQueryBuilder queryBuilder)
            {
                return new List<T>();
            }
        }
    }

    /// <summary>
    /// Files are kept by the server at Backendless.URL (stubs/BackendlessServer stands in for it),
    /// at the addresses the service gives them: app id, API key, "files", then the path.
    /// </summary>
    public class FileService
    {
        public bool Exists(string path)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadData(GetAddress(path));
                }
                return true;
            }
            catch (WebException ex) when ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
            {
                return false;
            }
        }

        public void SaveFile(string path, byte[] fileContent, bool overwrite)
        {
            using (WebClient client = new WebClient())
            {
                client.UploadData(GetAddress(path), "PUT", fileContent);
            }
        }

        private static string GetAddress(string path)
        {
            return Backendless.URL + "/" + Backendless.AppId + "/" + Backendless.APIKey + "/files/" + path.TrimStart('/');
        }
    }
}

namespace PIGBackendless.Data
{
    public interface IDataStore<T>
    {
        IList<T> Find(DataQueryBuilder queryBuilder);
    }
}

namespace PIGBackendless.Persistence
{
    public class DataQueryBuilder
    {
        public static DataQueryBuilder Create()
        {
            return new DataQueryBuilder();
        }

        /// <summary>
        /// The stand-in's look-ups find no one, so the clause is not kept.
        /// </summary>
        public DataQueryBuilder SetWhereClause(string whereClause)
        {
            return this;
        }
    }
}
