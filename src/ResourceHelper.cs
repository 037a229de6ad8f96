/*
 * Reads strings, icons and images by key from a resource set loaded from an assembly's embedded
 * manifest resource. Lookups ignore key case, and failures return text or null instead of
 * throwing.
 */
using System.Reflection;
using System.Resources;
using System.Drawing;

namespace Quest.Compare.General.Sys
{
  public class ResourceHelper
  {
    private ResourceSet m_resSet;

    public ResourceHelper(Assembly assembly, string resourceName)
		{
      m_resSet = new ResourceSet(assembly.GetManifestResourceStream(resourceName));
    }
    
    public string GetResString(string key)
    {
      return GetResString(key, null);
    }
    
    public string GetResString(string sKey, params object[] args)
		{
			string sVal = string.Empty;
 
      try
      {
        // When the lookup throws, sVal stays empty, so an empty string is returned rather than the
        // placeholder.
        sVal = m_resSet.GetString(sKey, true);
      }
      catch{}
 
      if(sVal == null)
			{
        sVal = string.Format(s_sVarNotExists, sKey);
      }
      else if(args != null && args.Length > 0)
      {
        try
        {
          // On a format error, such as a placeholder index past the end of the arguments, the
          // unformatted text is returned.
          sVal = string.Format(sVal, args);
        }
        catch{}
			}			
			return sVal;
		}

    /// <summary>
    /// The function returns the 'true' boolean value if the 
    /// resource with the given key exists
    /// </summary>
    public bool CheckResStringExists(string key)
    {
      string sVal = string.Empty;
 
      try
      {
        sVal = m_resSet.GetString(key, true);
      }
      catch{}
      
			if(sVal == null)
			{
        return false;
			}			
      
			return true;
    }

    public Icon GetResIcon(string key)
    {
      try
      {
        // Null is returned both for a missing key and for an object of another type.
        return (m_resSet.GetObject(key, true) as Icon);
      }
      catch
      {
        return null;
      }
    }

    public Image GetResImage(string key)
    {
      try
      {
        return (m_resSet.GetObject(key, true) as Image);
      }
      catch
      {
        return null;
      }
    }

    private static string s_sVarNotExists =
      "/* -- Variable '{0}' does not exist in the resource file -- */";
	}

}
