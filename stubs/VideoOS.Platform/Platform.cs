// Stand-in for Milestone's MIP SDK (VideoOS.Platform): the vendor SDK is Windows-only and not in the repo.
// Holds what the Milestone video source and config control (011) and the start-up of 001/009 call.
// No XProtect server is ever reached: Login throws ServerNotFoundMIPException, the configuration holds
// no items, and a live source delivers no frames.
using System;
using System.Collections.Generic;
using System.Net;

namespace VideoOS.Platform
{
    public enum FolderType { No }

    /// <summary>Item kinds, compared against FQID.Kind.</summary>
    public static class Kind
    {
        public static readonly Guid Camera = new Guid("5135ba21-f1dc-4321-806a-6ce2017343c0");
        public static readonly Guid Server = new Guid("5135ba21-f1dc-4321-806a-6ce2017343c1");
        public static readonly Guid Folder = new Guid("5135ba21-f1dc-4321-806a-6ce2017343c2");
    }

    public class FQID
    {
        public Guid ObjectId { get; set; }
        public Guid Kind { get; set; }
        public FolderType FolderType { get; set; }
    }

    public class Item
    {
        public string Name { get; set; }
        public FQID FQID { get; set; }
        public virtual List<Item> GetChildren() { return new List<Item>(); }
        public override string ToString() { return Name; }
    }

    public class Configuration
    {
        public static Configuration Instance { get; } = new Configuration();
        /// <summary>No server configuration is ever loaded, so there are no items.</summary>
        public List<Item> GetItemsByKind(Guid kind) { return new List<Item>(); }
    }

    public class ServerNotFoundMIPException : Exception
    {
        public ServerNotFoundMIPException(string message) : base(message) { }
    }

    public class InvalidCredentialsMIPException : Exception
    {
        public InvalidCredentialsMIPException(string message) : base(message) { }
    }

}

namespace VideoOS.Platform.SDK
{
    public static class Environment
    {
        public static void Initialize() { }
        public static void AddServer(Uri uri, ICredentials credentials, bool masterOnly) { }
        public static void Login(Uri uri, bool masterOnly)
        {
            throw new ServerNotFoundMIPException("Milestone server " + uri + " cannot be reached (MIP SDK stand-in).");
        }
        public static void LoadConfiguration(Uri uri) { }
    }
}

namespace VideoOS.Platform.SDK.Media
{
    public static class Environment
    {
        public static void Initialize() { }
    }
}

namespace VideoOS.Platform.SDK.Platform
{
    public class CameraItem : Item { }
}
