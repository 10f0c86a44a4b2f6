using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace Rallato.Shared.Nondb
{
    public sealed class ReservedVoiceCommandList
    {
        const string PELNERO_DENTAL_SYSTEMS = @"Pelnero Dental Systems";
        static string loadedContext = null;
        static List<string> ReservedList;

        private ReservedVoiceCommandList()
		{
		}

        /// <summary>
        /// This function makes sure that the Command contains only letters, Space and Dash
        /// If an invalid character is found, an error messagebox displays.
        /// 
        /// Parms:  
        ///      string newCommand - the string in the command edit control
        ///      out int errorPos - the position of the first invalid char
        ///      
        /// Return:  true or false
        ///      If true the string was invalid and errorPos is where 
        ///      the first bad char was found. 
        ///      If false, there is no error and errorPos is -1
        /// </summary>
        static public bool FindSpecialChar(string newCommand, out int errorPos)
        {
            bool foundOne = false;
            errorPos = -1;
            for (int i = 0; i < newCommand.Length; i++)
            {
                if (!Char.IsLetter(newCommand, i) && ' ' != newCommand[i] && '-' != newCommand[i])
                {
                    MessageBox.Show("Only alphabetic characters, Space and Dash \nmay be used in the Voice Command field.",
                        PELNERO_DENTAL_SYSTEMS, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    foundOne = true;
                    errorPos = i;
                    break;
                }
            }
            return foundOne;
        }
       
        static public bool IsReserved(string context, string newCommand)
        {
            string newCmd = newCommand.Trim();
            if (loadedContext != context)
            {
                loadedContext = null;
                if (true == GetReservedListFromXML(context, out ReservedList))
                    loadedContext = context;
            }

            if (ReservedList == null)
                return false;

            foreach (string str in ReservedList)
            {
                if (String.Compare(str, newCmd, true) == 0)
                {
                    MessageBox.Show("The Voice Command entered  \"" + newCommand + "\"  is already in use. \r\nPlease enter a unique Voice Command for "
                        + context.Replace('_', ' ') + ".",
                        PELNERO_DENTAL_SYSTEMS, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return true;
                }
            }

            return false;
        }

        static bool GetReservedListFromXML(string context, out List<string> ReservedList)
        {
            ReservedList = null;

            //Get the application location and build the full path to ReservedCommands.xml
            string strFileName = "ReservedCommands.xml";
            string strAppPath = RegFuncs.GetAppSettingsString("General", "ExePath", ".\\");
            string[] strCheckAllPaths = new string[]
                                  {
                                    strAppPath + "VoicePro\\Vocab\\" + strFileName,  // What it would be in the tier1 Pelnero installation
                                    strFileName, // If we are building the xml file 
                                    strAppPath + "VoicePro\\" + strFileName,  // IF files copied to binaries NOT from Vocab
                                    strAppPath + strFileName,                 // IF files copied to binaries NOT from Vocab

                                    "VoicePro\\Vocab\\" + strFileName,    // IF being run from Binaries and NOT copied over from Vocab
                                    "VoicePro\\" + strFileName, 
                                    
                                    "C:\\Program Files\\Pelnero\\VoicePro\\Vocab\\" + strFileName,

                                    @"D:\Dev\Pelnero_13.0\Obdetec\CoreCode\Rallato.Shared.NonDB\"+strFileName // This may no longer be needed
                                  };

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            bool bFound = false;

            foreach (string s in strCheckAllPaths)
            {
                try
                {
                    doc.Load(s);
                    bFound = true;
                }
                catch (Exception)
                {
                    //Do nothing.. Just try another path
                    continue;
                }
                break;
            }

            if (bFound == false)
            {
                MessageBox.Show("The file \"" + strFileName + "\" was not found.",
                    PELNERO_DENTAL_SYSTEMS, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            XmlNodeList nlGlobal = doc.GetElementsByTagName("Global");
            XmlNodeList nlContext = doc.GetElementsByTagName(context);
            bool globalHit = false;
            bool contextHit = false;
            if (nlGlobal.Count > 0 || nlContext.Count > 0)
            {
                ReservedList = new List<string>();

                if (nlGlobal.Count > 0)
                    globalHit = AddToList(nlGlobal, ref ReservedList);

                if (nlContext.Count > 0)
                    contextHit = AddToList(nlContext, ref ReservedList);
            }
            return (globalHit|contextHit);
        }

        static bool AddToList(XmlNodeList nodeList, ref List<string> ReservedList)
        {
            bool found = false;
            foreach (XmlNode childNode in nodeList[0])
            {
                if (childNode is XmlText)
                {
                    if (String.Compare("Reserved", childNode.PreviousSibling.Name, true) == 0)
                    {
                        ReservedList.Add(childNode.Value.Replace("\r\n", "").Trim());
                        found = true;
                    }
                }
                else if (childNode is XmlElement)
                {
                    if (String.Compare("Reserved", childNode.Name, true) == 0
                        && "" != childNode.InnerText)
                    {
                        ReservedList.Add(childNode.InnerText.Replace("\r\n", "").Trim());
                        found = true;
                    }
                }
            }
            return found;
        }

    }
}
