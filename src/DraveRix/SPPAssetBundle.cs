/*
 * A node that also carries a ResourceGroup under "resourceGroup". When the entry for the current
 * platform key has config, it reads the first element of that config into an SPPABConfig.
 */
using System.Collections.Generic;

namespace DraveRix{
public class SPPAssetBundle : SPPNode
{
     public SPPABConfig ABConfig;
     public ResourceGroup ResGroup = new ResourceGroup();

     public override void Parse(Dictionary<string, object> dict)
     {
     base.Parse(dict);
     this.ResGroup.Parse(dict["resourceGroup"] as Dictionary<string, object>);
     // The group must hold an entry for the platform key, since GetResourceInfo returns null for a
     // missing one.
     ResourceInfo info = this.ResGroup.GetResourceInfo(Utils.GetAssetBundlePlatformKey());
     if (info.Config != null)
     {
     this.ABConfig = new SPPABConfig();
     this.ABConfig.Parse((info.Config as List<object>)[0] as Dictionary<string, object>);
     }
     }

     public override void Parse(string json)
     {
     base.Parse(json);
     }

     public override Dictionary<string, object> ToDict()
     {
     Dictionary<string, object> dict = base.ToDict();
     dict.Add("resourceGroup", this.ResGroup.ToDict());
     return dict;
     }

     public override string ToJson()
     {
     return base.ToJson();
     }
}
}
