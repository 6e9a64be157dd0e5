// Stand-in for the Backendless service and its .NET SDK: the services PIG reaches through
// Backendless, with only the members PIG calls.
using System;
using System.Collections.Generic;
using System.IO;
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
    /// Files live under the folder that Backendless.URL names as a file: URI, laid out as the
    /// service lays out its file addresses: app id, API key, "files", then the path.
    /// </summary>
    public class FileService
    {
        public bool Exists(string path)
        {
            string localPath = GetLocalPath(path);
            return File.Exists(localPath) || Directory.Exists(localPath);
        }

        public void SaveFile(string path, byte[] fileContent, bool overwrite)
        {
            string localPath = GetLocalPath(path);
            if (!overwrite && File.Exists(localPath))
            {
                throw new BackendlessException("6003", "The file " + path + " already exists.");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(localPath));
            File.WriteAllBytes(localPath, fileContent);
        }

        private static string GetLocalPath(string path)
        {
            Uri root;
            if (!Uri.TryCreate(Backendless.URL ?? "", UriKind.Absolute, out root) || !root.IsFile)
            {
                throw new BackendlessException("1300", "The backend at " + Backendless.URL + " cannot be reached: this stand-in keeps files only under a file: address.");
            }
            return Path.Combine(root.LocalPath, Backendless.AppId, Backendless.APIKey, "files", path.TrimStart('/'));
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
