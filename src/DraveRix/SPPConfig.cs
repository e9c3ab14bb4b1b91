/*
 * Converts a versioned project description between JSON text and typed objects, in both
 * directions. Parsing runs top-down: SPPConfig checks the version and hands the "project"
 * dictionary to SPPProject_Ver0_0_1, which builds chapters, whose node lists go through the
 * SPPNode_Ver0_0_1.Parse factory. The factory picks a subclass from the "type" string, fills the
 * shared transform fields, lets the subclass read its own keys through ParseWithType, and then
 * recurses into sub-nodes. Most node kinds carry a ResourceGroup_Ver0_0_1 of ResourceInfo_Ver0_0_1
 * entries, and ResourceTypeHelper maps type strings to ResourceType in both directions. Each
 * ToDict walks the same tree back into plain dictionaries and lists for Json.Serialize.
 */
using DraveRix.MiniJSON;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DraveRix
{
    /// <summary>
    /// Derives from ResourceInvalidException, so handlers that catch that base also catch this; its
    /// message is fixed and the constructor takes no details.
    /// </summary>
    public class BundleInvalidException : ResourceInvalidException
    {
        private const string Error_Message = "[Unity] Can't found valid bundle info in config.";

        public BundleInvalidException()
        { }

        /// <summary>
        /// Returns the constant text however the instance was made, replacing the base Exception
        /// message.
        /// </summary>
        override public string Message
        {
            get
            {
                return Error_Message;
            }
        }
    }

    /// <summary>
    /// Base for the bundle and video exceptions; ResourceGroup_Ver0_0_1.Parse throws it when a
    /// group has no "resources" object.
    /// </summary>
    public class ResourceInvalidException : Exception
    {
        private const string Error_Message = "[Unity] Can't found valid resource info in config.";

        public ResourceInvalidException()
        { }

        override public string Message
        {
            get
            {
                return Error_Message;
            }
        }
    }

    /// <summary>
    /// Same fixed-message pattern as BundleInvalidException, and any handler for
    /// ResourceInvalidException catches it.
    /// </summary>
    public class VideoInvalidException : ResourceInvalidException
    {
        private const string Error_Message = "[Unity] Can't found valid video info in config.";

        public VideoInvalidException()
        { }

        override public string Message
        {
            get
            {
                return Error_Message;
            }
        }
    }

    public class SPPConfig
    {
        /// <summary>
        /// Deserializes with MiniJSON and delegates; the text must decode to a JSON object, since
        /// any other top-level value casts to null here.
        /// </summary>
        public static SPPConfig Parse(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            return Parse(dict);
        }

        /// <summary>
        /// Highest accepted major version; any version at or below it is read with the 0.0.1
        /// layout.
        /// </summary>
        static uint Compatible_Major_Version = 1;
        /// <summary>
        /// Requires a "version" string, and the first of the three components from
        /// Utils.ExtractVersion decides the outcome. If that component is 0 or 1, the "project" key
        /// is parsed; if it is 2 or more, an exception naming the version is thrown and nothing is
        /// returned.
        /// </summary>
        public static SPPConfig Parse(Dictionary<string, object> dict)
        {
            var inst = new SPPConfig();
            inst.Version = dict["version"] as string;
            var versionList = Utils.ExtractVersion(inst.Version, 3);
            if (versionList[0] <= Compatible_Major_Version)
            {
                inst.Parse0_0_1(dict);
                return inst;
            }
            throw new Exception(string.Format("Incompatible sppc version {0}", inst.Version));
        }

        /// <summary>
        /// The only layout reader; it expects a "project" object under the root.
        /// </summary>
        private void Parse0_0_1(Dictionary<string, object> dict)
        {
            this.Project_Ver0_0_1 = SPPProject_Ver0_0_1.Parse(dict["project"] as Dictionary<string, object>);
        }

        public string ToJson()
        {
            return Json.Serialize(ToDict());
        }

        /// <summary>
        /// Mirrors Parse: the version is written first, and "project" is added only when the
        /// version passes the same major check, so a config whose Version was changed to a higher
        /// major serializes without its project.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            var dict = new Dictionary<string, object>();
            dict.Add("version", this.Version);
            var versionList = Utils.ExtractVersion(this.Version, 3);
            if (versionList[0] <= Compatible_Major_Version)
            {
                dict.Add("project", this.Project_Ver0_0_1.ToDict());
            }
            return dict;
        }

        /// <summary>
        /// Raw version string as read; ToDict parses it again instead of caching the components.
        /// </summary>
        public string Version;
        public SPPProject_Ver0_0_1 Project_Ver0_0_1;
    }

    /// <summary>
    /// A set of resources with same type.
    /// </summary>
    public class ResourceGroup_Ver0_0_1
    {
        public ResourceType Type;
        public string ID;
        public string Name;
        /// <summary>
        /// Kept as the raw string from JSON; nothing here parses it.
        /// </summary>
        public string TimeStamp;

        /// <summary>
        /// Keyed by the names under the JSON "resources" object; only Parse fills it, and it is
        /// never cleared.
        /// </summary>
        private Dictionary<string, ResourceInfo_Ver0_0_1> resources = new Dictionary<string, ResourceInfo_Ver0_0_1>();

        /// <summary>
        /// Returns null instead of throwing when the key is absent, so callers such as the asset
        /// bundle node test for null.
        /// </summary>
        public ResourceInfo_Ver0_0_1 GetResourceInfo(string key)
        {
            if (resources.ContainsKey(key))
            {
                return resources[key];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the dictionary's live key collection, not a copy, so it reflects later
        /// additions.
        /// </summary>
        public System.Collections.ICollection GetAllResourceKeys()
        {
            return resources.Keys;
        }

        /// <summary>
        /// Requires "type", "id" and "timestamp"; a missing one throws KeyNotFoundException before
        /// "resources" is checked. When "name" is absent, the fallback joins the enum name and the
        /// id; for example, type "video" with id "12" gives "Video12". A missing "resources" key,
        /// or one that is not an object, throws ResourceInvalidException.
        /// </summary>
        public void Parse(Dictionary<string, object> dict)
        {
            this.Type = ResourceTypeHelper.StringToType(dict["type"] as string);
            this.ID = dict["id"] as string;
            this.Name = dict.ContainsKey("name") ? dict["name"] as string : this.Type + this.ID;
            this.TimeStamp = dict["timestamp"] as string;
            // This local shadows the field; the field is reached through this.resources below.
            var resources = dict.ContainsKey("resources") ? dict["resources"] as Dictionary<string, object> : null;
            if(resources == null)
            {
                throw new ResourceInvalidException();
            }
            // Appends to the existing field, so if Parse is called twice on one instance with a
            // repeated key, Dictionary.Add throws ArgumentException.
            foreach (string key in resources.Keys)
            {
                var resInfo = new ResourceInfo_Ver0_0_1();
                resInfo.Parse(resources[key] as Dictionary<string, object>);

                this.resources.Add(key, resInfo);
            }
        }

        public void Parse(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            this.Parse(dict);
        }

        /// <summary>
        /// Writes the resolved name, so a fallback such as "Video12" becomes an explicit "name" on
        /// the next read. "resources" is written even when empty, and an empty object still passes
        /// Parse's null check.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            var dict = new Dictionary<string, object>();
            dict.Add("type", ResourceTypeHelper.TypeToString(this.Type));
            dict.Add("id", this.ID);
            dict.Add("name", this.Name);
            dict.Add("timestamp", this.TimeStamp);
            var res = new Dictionary<string, object>();
            if (resources != null)
            {
                foreach (string key in resources.Keys)
                {
                    res.Add(key, resources[key].ToDict());
                }
            }
            dict.Add("resources", res);
            return dict;
        }

        public string ToJson()
        {
            return Json.Serialize(ToDict());
        }
    }

    /// <summary>
    /// A specify resource's information
    /// </summary>
    public class ResourceInfo_Ver0_0_1
    {
        public ResourceType Type;
        public string ID;
        public string Name;
        /// <summary>
        /// 在text类型中表示值
        /// </summary>
        public string Text;
        public string TimeStamp;
        /// <summary>
        /// Starts empty, and Parse only appends to it.
        /// </summary>
        public List<RemoteFileInfo> Files = new List<RemoteFileInfo>();
        /// <summary>
        /// Holds whatever the "config" value deserialized to, untouched, so ToDict can write it
        /// back unchanged; the asset bundle node reads it as a list whose first item is an
        /// SPPABConfig dictionary.
        /// </summary>
        public object Config;


        /// <summary>
        /// Adds the Size of every file in Files into a float; an empty list gives 0, and sizes 1.5
        /// and 2 give 3.5.
        /// </summary>
        public float GetTotalSize()
        {
            float total = 0;

            foreach (RemoteFileInfo file in this.Files)
            {
                total += file.Size;
            }
            return total;
        }

        /// <summary>
        /// Uses the same required keys and name fallback as the group parser. When "files" is
        /// present it must be a list, and each element goes to RemoteFileInfo.Parse in order.
        /// Beyond type, id and timestamp nothing is mandatory, so a resource with no files, config
        /// or text is accepted.
        /// </summary>
        public void Parse(Dictionary<string, object> dict)
        {
            this.Type = ResourceTypeHelper.StringToType(dict["type"] as string);
            this.ID = dict["id"] as string;
            this.Name = dict.ContainsKey("name") ? dict["name"] as string : this.Type + this.ID;
            this.TimeStamp = dict["timestamp"] as string;
            if (dict.ContainsKey("config"))
            {
                this.Config = dict["config"];
            }
            if (dict.ContainsKey("files"))
            {
                List<object> files = (dict["files"] as List<object>);
                foreach (object file in files)
                {
                    var remoteFile = new RemoteFileInfo();
                    remoteFile.Parse(file as Dictionary<string, object>);
                    this.Files.Add(remoteFile);
                }
            }
            if (dict.ContainsKey("text"))
            {
                // ToString also accepts non-string values, so a JSON number such as 5 is stored as
                // the string "5".
                this.Text = dict["text"].ToString();
            }
        }

        public void Parse(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            this.Parse(dict);
        }

        /// <summary>
        /// Files is written as a list whenever the field is non-null, so a resource read without
        /// "files" gains an empty "files" list on output; "config" and "text" are written only when
        /// set.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            var dict = new Dictionary<string, object>();
            dict.Add("type", ResourceTypeHelper.TypeToString(this.Type));
            dict.Add("id", this.ID);
            dict.Add("name", this.Name);
            dict.Add("timestamp", this.TimeStamp);
            if (this.Files != null)
            {
                var files = new List<object>();

                foreach (var file in this.Files)
                {
                    files.Add(file.ToDict());
                }
                dict.Add("files", files);
            }
            if (this.Config != null)
            {
                dict.Add("config", this.Config);
            }
            if (this.Text != null)
            {
                dict.Add("text", this.Text);
            }
            return dict;
        }

        public string ToJson()
        {
            return Json.Serialize(ToDict());
        }
    }

    /// <summary>
    /// Maps between the type strings in the JSON and ResourceType; the two directions are not exact
    /// inverses in every case, as TypeToString shows.
    /// </summary>
    public class ResourceTypeHelper
    {
        /// <summary>
        /// Compares case-insensitively against each enum name in lower case, so "VIDEO", "video"
        /// and "Video" all match, and "model" is an extra alias for Model3D. Any other string
        /// yields Unknown, including the short forms "MDataset" and "EDataset"; a null string
        /// throws at the first ToLower call.
        /// </summary>
        public static ResourceType StringToType(string type)
        {
            if (ResourceType.DataSet.ToString().ToLower() == type.ToLower())
            {
                return ResourceType.DataSet;
            }
            else if (ResourceType.MetaioDataSet.ToString().ToLower() == type.ToLower())
            {
                return ResourceType.MetaioDataSet;
            }
            else if (ResourceType.EasyARDataSet.ToString().ToLower() == type.ToLower())
            {
                return ResourceType.EasyARDataSet;
            }
            else if (ResourceType.Video.ToString().ToLower() == type.ToLower())
            {
                return ResourceType.Video;
            }
            else if (ResourceType.Model3D.ToString().ToLower() == type.ToLower() || type.ToLower() == "model")
            {
                return ResourceType.Model3D;
            }
            else if (ResourceType.AssetBundle.ToString().ToLower() == type.ToLower())
            {
                return ResourceType.AssetBundle;
            }
            else if (ResourceType.Image.ToString().ToLower() == type.ToLower())
            {
                return ResourceType.Image;
            }
            else if (ResourceType.Audio.ToString().ToLower() == type.ToLower())
            {
                return ResourceType.Audio;
            }
            else if (ResourceType.Text.ToString().ToLower() == type.ToLower())
            {
                return ResourceType.Text;
            }
            else if (ResourceType.Button.ToString().ToLower() == type.ToLower())
            {
                return ResourceType.Button;
            }
            return ResourceType.Unknown;
        }

        /// <summary>
        /// return type string, if use origin repsonse is the type of string
        /// </summary>
        /// <param name="type"></param>
        /// <param name="useOrigin"></param>
        /// <returns></returns>
        public static string TypeToString(ResourceType type, bool useOrigin = true)
        {
            // With useOrigin true (the default), the string for every listed case lowercases to
            // its enum name, so StringToType reads it back to the same value; for example,
            // "metaioDataset" returns MetaioDataSet. With useOrigin false the two dataset types
            // get short forms, which StringToType maps to Unknown. Unlisted values and Unknown
            // give "unknown".
            switch (type)
            {
                case ResourceType.DataSet:
                    return "dataset";
                case ResourceType.MetaioDataSet:
                    if (useOrigin)
                    {
                        return "metaioDataset";
                    }
                    return "MDataset";
                case ResourceType.EasyARDataSet:
                    if (useOrigin)
                    {
                        return "easyarDataset";
                    }
                    return "EDataset";
                case ResourceType.Video:
                    return "video";
                case ResourceType.Model3D:
                    return "model3d";
                case ResourceType.AssetBundle:
                    return "assetBundle";
                case ResourceType.Image:
                    return "image";
                case ResourceType.Audio:
                    return "audio";
                case ResourceType.Unknown:
                    return "unknown";
                case ResourceType.Text:
                    return "text";
                case ResourceType.Button:
                    return "button";
                default:
                    return "unknown";
            }
        }
    }
    /// <summary>
    /// Index of asset bundle sub-resources, keyed by their id, built from the config object
    /// attached to an asset bundle's platform resource.
    /// </summary>
    public class SPPABConfig
    {
        /// <summary>
        /// One sub-resource: its declared type plus the resource groups that supply it.
        /// </summary>
        public class ResourceInfo
        {
            public ResourceType ResourcesType;
            public List<ResourceGroup_Ver0_0_1> Resources;
        }
        private string m_Version;
        public Dictionary<string, ResourceInfo> ResourceInfoDict = new Dictionary<string, ResourceInfo>();
        /// <summary>
        /// Only version "1" is read; any other version leaves ResourceInfoDict empty without error.
        /// Every exception, from a missing key to a repeated id, is caught and only logged when
        /// Config.EnableDebugError() is true. Callers therefore get a possibly partly filled
        /// dictionary instead of a failure.
        /// </summary>
        public void Parse(Dictionary<string, object> configDict)
        {
            try
            {
                // ToString lets both the string "1" and the number 1 select this case.
                switch (configDict["version"].ToString())
                {
                    case "1":
                        this.PickConfigVer_1(configDict["assets"] as List<object>);
                        break;
                    default: break;
                }

            }
            catch (Exception ex)
            {
                if (Config.EnableDebugError())
                {
                    UnityEngine.Debug.LogError("SPPABConfig parse error : " + ex);
                }
            }
        }

        /// <summary>
        /// Each asset names its resources in one of two ways: a "resource" object with a single
        /// "resourceGroup", or a "resourceSeq" list whose items each hold a "resourceGroup". The
        /// groups are collected in order and stored under "assetBundleSubResourceId". A repeated id
        /// makes Dictionary.Add throw, which ends the loop inside Parse's catch.
        /// </summary>
        private void PickConfigVer_1(List<object> assets)
        {
            m_Version = "1";
            foreach (object abInfo in assets)
            {
                List<ResourceGroup_Ver0_0_1> resouces = new List<ResourceGroup_Ver0_0_1>();
                Dictionary<string, object> assetInfo = abInfo as Dictionary<string, object>;
                // "resource" takes precedence when both keys are present; with neither key, the
                // "resourceSeq" lookup throws.
                if (assetInfo.ContainsKey("resource"))
                {
                    ResourceGroup_Ver0_0_1 resGoup = new ResourceGroup_Ver0_0_1();
                    var resourceGroup = (assetInfo["resource"] as Dictionary<string, object>)["resourceGroup"] as Dictionary<string, object>;
                    resGoup.Parse(resourceGroup);
                    resouces.Add(resGoup);
                }
                else
                {
                    var resourceSeq = assetInfo["resourceSeq"] as List<object>;
                    foreach (object resInfo in resourceSeq)
                    {
                        ResourceGroup_Ver0_0_1 resGoup = new ResourceGroup_Ver0_0_1();
                        var resourceGroup = (resInfo as Dictionary<string, object>)["resourceGroup"] as Dictionary<string, object>;
                        resGoup.Parse(resourceGroup);
                        resouces.Add(resGoup);
                    }
                }
                ResourceInfo info = new ResourceInfo();
                info.ResourcesType = ResourceTypeHelper.StringToType(assetInfo["resourceType"].ToString());
                info.Resources = resouces;
                this.ResourceInfoDict.Add(assetInfo["assetBundleSubResourceId"].ToString(), info);
            }
        }
    }

    /// <summary>
    /// Asset bundle node: its resource group must hold an entry under the current platform key.
    /// </summary>
    public class SPPAssetBundle_Ver0_0_1 : SPPNode_Ver0_0_1
    {
        public ResourceGroup_Ver0_0_1 ResGroup = new ResourceGroup_Ver0_0_1();
        public SPPABConfig ABConfig;
        /// <summary>
        /// A ResourceInvalidException from the group is logged when debug errors are enabled and
        /// then replaced by BundleInvalidException; other exceptions pass through unchanged with
        /// their stack. Next, the entry named by Utils.GetAssetBundlePlatformKey() must exist, or
        /// BundleInvalidException is thrown. When that entry has a config, the first item of its
        /// list is parsed into ABConfig; otherwise ABConfig stays null.
        /// </summary>
        override protected void ParseWithType(Dictionary<string, object> dict)
        {
            try
            {
                ResGroup.Parse(dict["resourceGroup"] as Dictionary<string, object>);
            }
            catch (ResourceInvalidException ex)
            {
                if (Config.EnableDebugError())
                {
                    UnityEngine.Debug.LogError(ex.ToString());
                }
                throw new BundleInvalidException();
            }
            catch (Exception)
            {
                throw;
            }
            var resInfo = ResGroup.GetResourceInfo(Utils.GetAssetBundlePlatformKey());
            if (resInfo == null)
            {
                throw new BundleInvalidException();
            }
            if (resInfo.Config != null)
            {
                this.ABConfig =new SPPABConfig();
                this.ABConfig.Parse((resInfo.Config as List<object>)[0] as Dictionary<string, object>);
            }
        }
        
        /// <summary>
        /// ABConfig is not written separately: it came from the platform resource's config, which
        /// ResGroup.ToDict writes back unchanged.
        /// </summary>
        public override Dictionary<string, object> ToDict()
        {
            var dict = base.ToDict();
            dict.Add("resourceGroup", this.ResGroup.ToDict());
            return dict;
        }
    }
    /// <summary>
    /// Audio node: playback flags plus the group holding its resources.
    /// </summary>
    public class SPPAudio_Ver0_0_1 : SPPNode_Ver0_0_1
    {
        public bool IsAutoPlay = false;
        public bool IsLoop = false;
        public ResourceGroup_Ver0_0_1 ResGroup = new ResourceGroup_Ver0_0_1();

        override protected void ParseWithType(Dictionary<string, object> dict)
        {
            // Only the exact string "1" sets a flag, so "true" or a JSON number 1 gives false. For
            // example, loopCount "3" reads as IsLoop false and is written back by ToDict as "0".
            this.IsAutoPlay = (dict["autoPlay"] as string == "1");
            this.IsLoop = (dict["loopCount"] as string == "1");

            this.ResGroup.Parse(dict["resourceGroup"] as Dictionary<string, object>);
        }

        public override Dictionary<string, object> ToDict()
        {
            var dict = base.ToDict();
            dict.Add("autoPlay", IsAutoPlay ? "1" : "0");
            dict.Add("loopCount", IsLoop ? "1" : "0");
            dict.Add("resourceGroup", this.ResGroup.ToDict());

            return dict;
        }
    }

    /// <summary>
    /// Button node: subtype, size, a nested image background and text node, and the target for URL
    /// or phone buttons.
    /// </summary>
    public class SPPButton_Ver0_0_1 : SPPNode_Ver0_0_1
    {
        public enum BtnSubtype
        {
            Unknown = 0,
            /// <summary>
            /// 普通按钮
            /// </summary>
            NormalButton = 1,
            /// <summary>
            /// 打开链接的按钮
            /// </summary>
            UrlButton = 2,
            /// <summary>
            /// 拨打电话的按钮
            /// </summary>
            TelButton = 3,
        } 
        public BtnSubtype SubType;
        public float BtnWidth;
        public float BtnHeight;
        public SPPImage_Ver0_0_1 Background;
        public SPPText_Ver0_0_1 Text;
        public string URL;
        public string Tel;
        
        /// <summary>
        /// Requires "subtype", "width", "height", "background" and "text". Background and text are
        /// full node dictionaries that go through the node factory and are cast with as, so a
        /// nested node of another type leaves the field null. "url" is read only for URL buttons
        /// and "tel" only for phone buttons, each defaulting to an empty string when absent; for
        /// other subtypes both stay null.
        /// </summary>
        override protected void ParseWithType(Dictionary<string, object> dict)
        {
            this.SubType = this.StringToSubtype(dict["subtype"] as string);
            // Width and height must be numeric strings, read and written by ToDict with a dot,
            // whatever the device's culture.
            this.BtnWidth = float.Parse(dict["width"] as string, CultureInfo.InvariantCulture);
            this.BtnHeight = float.Parse(dict["height"] as string, CultureInfo.InvariantCulture);
            this.Background = SPPNode_Ver0_0_1.Parse(dict["background"] as Dictionary<string, object>) as SPPImage_Ver0_0_1;
            this.Text = SPPNode_Ver0_0_1.Parse(dict["text"] as Dictionary<string, object>) as SPPText_Ver0_0_1;
            switch (this.SubType)
            {
                case BtnSubtype.UrlButton:
                    this.URL = dict.ContainsKey("url") ? dict["url"] as string : string.Empty;
                    break;
                case BtnSubtype.TelButton:
                    this.Tel = dict.ContainsKey("tel") ? dict["tel"] as string : string.Empty;
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Writes "url" and "tel" for every subtype, possibly as null, and writes a null "subtype"
        /// for Unknown, which StringToSubtype reads back as Unknown.
        /// </summary>
        public override Dictionary<string, object> ToDict()
        {
            var dict = base.ToDict();

            dict.Add("subtype", this.BtnSubtypeToString(this.SubType));
            dict.Add("width", this.BtnWidth.ToString(CultureInfo.InvariantCulture));
            dict.Add("height", this.BtnHeight.ToString(CultureInfo.InvariantCulture));
            dict.Add("background", this.Background.ToDict());
            dict.Add("text", this.Text.ToDict());
            dict.Add("url", this.URL);
            dict.Add("tel", this.Tel);

            return dict;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, unlike ResourceTypeHelper, so "UrlButton" gives
        /// Unknown.
        /// </summary>
        private BtnSubtype StringToSubtype(string type)
        {
            switch (type)
            {
                case "normalButton":
                    return BtnSubtype.NormalButton;
                case "urlButton":
                    return BtnSubtype.UrlButton;
                case "telButton":
                    return BtnSubtype.TelButton;
                default:
                    return BtnSubtype.Unknown;
            }
        }

        private string BtnSubtypeToString(BtnSubtype type)
        {
            switch (type)
            {
                case BtnSubtype.Unknown:
                    return null;
                case BtnSubtype.NormalButton:
                    return "normalButton";
                case BtnSubtype.UrlButton:
                    return "urlButton";
                case BtnSubtype.TelButton:
                    return "telButton";
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// Chapter: a named list of top-level nodes with optional marker dimensions.
    /// </summary>
    public class SPPChapter_Ver0_0_1
    {
        public string Name;
        /// <summary>
        /// -1 marks a missing marker; ToDict tests for values above zero rather than for -1.
        /// </summary>
        public float MarkerWidth = -1;  // default : -1
        public float MarkerHeight = -1; // default : -1
        public float MarkerScale = -1;  // default : -1

        public List<SPPNode_Ver0_0_1> Nodes = new List<SPPNode_Ver0_0_1>();

        /// <summary>
        /// "name" is required, while "marker" and "nodes" are optional. Marker values must be
        /// strings parsed with the invariant culture, such as "0.5". Nodes are built in list order
        /// through the node factory.
        /// </summary>
        public static SPPChapter_Ver0_0_1 Parse(Dictionary<string, object> dict)
        {
            var inst = new SPPChapter_Ver0_0_1();
            inst.Name = dict["name"] as string;
            if (dict.ContainsKey("marker"))
            {
                var marker = dict["marker"] as Dictionary<string, object>;
                inst.MarkerWidth = float.Parse(marker["width"] as string, CultureInfo.InvariantCulture);
                inst.MarkerHeight = float.Parse(marker["height"] as string, CultureInfo.InvariantCulture);
                inst.MarkerScale = float.Parse(marker["scale"] as string, CultureInfo.InvariantCulture);
            }
            if (dict.ContainsKey("nodes"))
            {
                var nodes = dict["nodes"] as List<object>;
                foreach (var node in nodes)
                {
                    inst.Nodes.Add(SPPNode_Ver0_0_1.Parse(node as Dictionary<string, object>));
                }
            }
            return inst;
        }

        public Dictionary<string, object> ToDict()
        {
            var dict = new Dictionary<string, object>();
            dict.Add("name", this.Name);
            // All three values must be positive for the marker to be written, so a marker read
            // with scale "0" is left out on output and the next read gets the -1 defaults.
            if (this.MarkerWidth > 0 && this.MarkerHeight > 0 && this.MarkerScale > 0)
            {
                var marker = new Dictionary<string, object>();
                marker.Add("width", this.MarkerWidth.ToString(CultureInfo.InvariantCulture));
                marker.Add("height", this.MarkerHeight.ToString(CultureInfo.InvariantCulture));
                marker.Add("scale", this.MarkerScale.ToString(CultureInfo.InvariantCulture));
                dict.Add("marker", marker);
            }
            var nodes = new List<object>();
            foreach (SPPNode_Ver0_0_1 node in this.Nodes)
            {
                nodes.Add(node.ToDict());
            }
            dict.Add("nodes", nodes);

            return dict;
        }
    }

    /// <summary>
    /// Image node: like the model and text nodes, its only extra data is a resource group.
    /// </summary>
    public class SPPImage_Ver0_0_1 : SPPNode_Ver0_0_1
    {
        public ResourceGroup_Ver0_0_1 ResGroup = new ResourceGroup_Ver0_0_1();

        override protected void ParseWithType(Dictionary<string, object> dict)
        {
            this.ResGroup.Parse(dict["resourceGroup"] as Dictionary<string, object>);
        }

        public override Dictionary<string, object> ToDict()
        {
            var dict = base.ToDict();
            dict.Add("resourceGroup", this.ResGroup.ToDict());

            return dict;
        }
    }

    public class SPPModel_Ver0_0_1 : SPPNode_Ver0_0_1
    {
        public ResourceGroup_Ver0_0_1 ResGroup = new ResourceGroup_Ver0_0_1();

        override protected void ParseWithType(Dictionary<string, object> dict)
        {
            this.ResGroup.Parse(dict["resourceGroup"] as Dictionary<string, object>);

        }

        public override Dictionary<string, object> ToDict()
        {
            var dict = base.ToDict();
            dict.Add("resourceGroup", this.ResGroup.ToDict());

            return dict;
        }
    }

    /// <summary>
    /// Base node: the type, name and transform shared by every node kind, plus child nodes. Parse
    /// is the factory for the whole tree, and subclasses override ToDict by calling this version
    /// first and then adding their own keys.
    /// </summary>
    public class SPPNode_Ver0_0_1
    {
        public ResourceType Type;
        public string Name;
        public UnityEngine.Vector3 Position;
        public UnityEngine.Quaternion Rotation;
        public UnityEngine.Vector3 Scale;

        public List<SPPNode_Ver0_0_1> SubNodes = new List<SPPNode_Ver0_0_1>();

        /// <summary>
        /// Only the seven types in the switch get an instance. Required keys are "type", "name",
        /// "position" and "scale"; rotation comes from "quaternion" when present, otherwise from
        /// "rotation" as Euler angles in degrees. ParseWithType runs after the shared fields are
        /// set and before "subNodes", which are parsed recursively.
        /// </summary>
        public static SPPNode_Ver0_0_1 Parse(Dictionary<string, object> dict)
        {
            SPPNode_Ver0_0_1 inst = null;
            var currentType = ResourceTypeHelper.StringToType(dict["type"] as string);
            switch (currentType)
            {
                case ResourceType.Video:
                    inst = new SPPVideo_Ver0_0_1();
                    break;
                case ResourceType.Model3D:
                    inst = new SPPModel_Ver0_0_1();
                    break;
                case ResourceType.AssetBundle:
                    inst = new SPPAssetBundle_Ver0_0_1();
                    break;
                case ResourceType.Image:
                    inst = new SPPImage_Ver0_0_1();
                    break;
                case ResourceType.Audio:
                    inst = new SPPAudio_Ver0_0_1();
                    break;
                case ResourceType.Text:
                    inst = new SPPText_Ver0_0_1();
                    break;
                case ResourceType.Button:
                    inst = new SPPButton_Ver0_0_1();
                    break;
                default:
                    break;
            }
            // Recomputed from the same string, so it equals currentType.
            inst.Type = ResourceTypeHelper.StringToType(dict["type"] as string);
            inst.Name = dict["name"] as string;
            inst.Position = Utils.ListToVector3(dict["position"] as System.Collections.IList);
            if (dict.ContainsKey("quaternion"))
            {
                inst.Rotation = Utils.ListToQuaternion(dict["quaternion"] as System.Collections.IList);
            }
            else
            {
                inst.Rotation = UnityEngine.Quaternion.Euler(Utils.ListToVector3(dict["rotation"] as System.Collections.IList));
            }
            inst.Scale = Utils.ListToVector3(dict["scale"] as System.Collections.IList);
            inst.ParseWithType(dict);
            if (dict.ContainsKey("subNodes"))
            {
                var nodes = dict["subNodes"] as List<object>;
                foreach (var node in nodes)
                {
                    inst.SubNodes.Add(SPPNode_Ver0_0_1.Parse(node as Dictionary<string, object>));
                }
            }
            return inst;
        }

        /// <summary>
        /// Default for node kinds with no extra keys; subclasses override it to read their resource
        /// group and flags.
        /// </summary>
        virtual protected void ParseWithType(Dictionary<string, object> dict)
        {
            return;
        }

        /// <summary>
        /// Rotation is always written as "quaternion", never as "rotation", so Euler input comes
        /// back in quaternion form. "subNodes" is written as a list, which is empty when there are
        /// no children.
        /// </summary>
        virtual public Dictionary<string, object> ToDict()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("type", ResourceTypeHelper.TypeToString(this.Type));
            dict.Add("name", this.Name);
            dict.Add("position", Utils.Vector3ToList(this.Position));
            dict.Add("scale", Utils.Vector3ToList(this.Scale));
            dict.Add("quaternion", Utils.QuaternionToList(this.Rotation));
            if (this.SubNodes != null)
            {
                var nodes = new List<Dictionary<string, object>>();
                foreach (SPPNode_Ver0_0_1 node in this.SubNodes)
                {
                    nodes.Add(node.ToDict());
                }
                dict.Add("subNodes", nodes);
            }

            return dict;
        }
    }

    /// <summary>
    /// Top of the tree below the version: a name and an ordered list of chapters.
    /// </summary>
    public class SPPProject_Ver0_0_1
    {
        public string Name;

        public List<SPPChapter_Ver0_0_1> Chapters = new List<SPPChapter_Ver0_0_1>();

        /// <summary>
        /// "name" is required; "chapters" may be absent, which leaves the list empty, and chapters
        /// are otherwise parsed in list order.
        /// </summary>
        public static SPPProject_Ver0_0_1 Parse(Dictionary<string, object> dict)
        {
            var inst = new SPPProject_Ver0_0_1();
            inst.Name = dict["name"] as string;
            if (dict.ContainsKey("chapters"))
            {
                var chapters = dict["chapters"] as List<object>;
                foreach (var chapter in chapters)
                {
                    inst.Chapters.Add(SPPChapter_Ver0_0_1.Parse(chapter as Dictionary<string, object>));
                }
            }
            return inst;
        }

        /// <summary>
        /// Always writes "chapters", even when the list is empty.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            var dict = new Dictionary<string, object>();
            dict.Add("name", this.Name);
            var chapters = new List<object>();
            foreach (SPPChapter_Ver0_0_1 chapter in this.Chapters)
            {
                chapters.Add(chapter.ToDict());
            }
            dict.Add("chapters", chapters);

            return dict;
        }
    }

    /// <summary>
    /// Text node: its only extra data is a resource group.
    /// </summary>
    public class SPPText_Ver0_0_1 : SPPNode_Ver0_0_1
    {
        public ResourceGroup_Ver0_0_1 ResGroup = new ResourceGroup_Ver0_0_1();

        override protected void ParseWithType(Dictionary<string, object> dict)
        {
            this.ResGroup.Parse(dict["resourceGroup"] as Dictionary<string, object>);
        }

        public override Dictionary<string, object> ToDict()
        {
            var dict = base.ToDict();
            dict.Add("resourceGroup", this.ResGroup.ToDict());

            return dict;
        }
    }

    /// <summary>
    /// Video node: reads and writes its flags exactly as the audio node does, with the same
    /// exact-"1" rule.
    /// </summary>
    public class SPPVideo_Ver0_0_1 : SPPNode_Ver0_0_1
    {
        public bool IsAutoPlay = false;
        public bool IsLoop = false;
        public ResourceGroup_Ver0_0_1 ResGroup = new ResourceGroup_Ver0_0_1();

        override protected void ParseWithType(Dictionary<string, object> dict)
        {
            this.IsAutoPlay = (dict["autoPlay"] as string == "1");
            this.IsLoop = (dict["loopCount"] as string == "1");

            this.ResGroup.Parse(dict["resourceGroup"] as Dictionary<string, object>);
        }

        public override Dictionary<string, object> ToDict()
        {
            var dict = base.ToDict();
            dict.Add("autoPlay", IsAutoPlay ? "1" : "0");
            dict.Add("loopCount", IsLoop ? "1" : "0");
            dict.Add("resourceGroup", this.ResGroup.ToDict());

            return dict;
        }
    }
}
