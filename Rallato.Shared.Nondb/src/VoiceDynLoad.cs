using System;
using System.ComponentModel;
using System.Collections.Generic;  // For Lists and Dictionaries etc...
using System.Windows.Forms;        // Since this is used by winforms only (not webforms)
using BRIVINO.Interfaces.Voice;


namespace Rallato.Shared.Nondb
{
    public class VoiceDynLoad
    {
        private static IVoiceProvider01 _vp = null;

        private VoiceDynLoad()
		{
		}
		internal static bool MyInterfaceFilter(Type typeObj, Object criteriaObj)
		{
			if(typeObj.ToString() == criteriaObj.ToString())
                return true;
			else
				return false;
		}
        public static IVoiceProvider CreateVoiceProviderInstance(string assemblyFileName)
        {
            try
            {
                IVoiceProvider provider = (IVoiceProvider01)InstanceCreator.CreateObjectInstance(typeof(IVoiceProvider01).ToString(), assemblyFileName, new Object[] { });
                if (provider != null) return provider;
                Console.WriteLine("Error creating instance of IVoiceProvider01.");

                provider = (IVoiceProvider)InstanceCreator.CreateObjectInstance(typeof(IVoiceProvider).ToString(), assemblyFileName, new Object[] { });
                if (provider != null) return provider;
                Console.WriteLine("Error creating instance of IVoiceProvider.");
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to create instance of IVoiceProvider in CreateVoiceProviderInstance() :" + ex.Message);
            }
            return null;
        }

        static public bool IsVoiceRegistrySet()
        {
            uint version = RegFuncs.GetAppSettingsInt("Voice", "Version", 0);
            if (version >= 5000 && version < 7000)
                return true;
            return false;
        }

        static public bool UsingToothDigitRecognition()
        {
            return (1 == RegFuncs.GetAppSettingsInt("General", "ToothDigitRecognition", 0));
        }

        static public IVoiceProvider01 vp
        {
            get
            {
                if( _vp == null)
                {
                    _vp = new PassthroughVoiceProvider(true);
                }
                return _vp;
            }
        }


        static public void InjectVoiceProvider(IVoiceProvider01 vp)
        {
            _vp = vp;
        }
    }


	#region PassthroughVoiceProvider

	/*
	 *  Class that can act as a dummy login to the Voice Provider
	 */
	public class PassthroughVoiceProvider : IVoiceProvider01
	{
		private IVoiceProvider _vp;
		private bool isVoiceProviderEmpty = true;    

		#region Constructors
		/// <summary>
		/// Default constructor that attempts to dynamically load the DLL from the current path and sets all the appropriate information
		/// </summary>
		public PassthroughVoiceProvider()
		{
			//By default whenever a constructor is called, specify that all subsequent calls to methods of this class should not be
			//redirected back to an empty voice provider.
			isVoiceProviderEmpty = false;

           
            //Get the location of the Voice API dll which is in the local directory
            string strPath = RegFuncs.GetAppSettingsString("General", "ExePath", ".\\");
            string strFilename = strPath + "VoicePro\\VoicePro.API.dll";
			_vp = VoiceDynLoad.CreateVoiceProviderInstance(strFilename);
			if (_vp == null)
			{
				// provide an empty provider so the application's normal function doesn't depend on voice.
				// this kind of eliminates the need for all the error checking all over in the app.
				_vp = new PassthroughVoiceProvider(true);
			}   
		}

		/// <summary>
		/// If required, can specify whether or not a voice provider object should be automatically created as from the constructor
		/// </summary>
		/// <param name="CreateEmptyVoiceProvider">Specify whether to create an empty voice provider by passing True</param>
		public PassthroughVoiceProvider(bool CreateEmptyVoiceProvider)
		{
			//In this case, either an empty voice provider should be created, or constructing such an object is being handled
			//by applications that subclass this class, and choose to call the default constructor
			isVoiceProviderEmpty = CreateEmptyVoiceProvider;
		}
		#endregion

		public void CloseVoice() 
		{ 
			if (!isVoiceProviderEmpty && _vp != null)
			{
				_vp.CloseVoice();
			}

			//Whatever happened, we are done with the voice object		
			isVoiceProviderEmpty = true;
			_vp = null;
		}

		/// <summary>
		///  Before we can use the voice object we must initialize it. Pass in the name of the Application (using the IVoice applicaction object)
		///  if you want to use this application for the CSIM object
		/// </summary>
		/// <param name="AppName">Name of the Application for the voice provider that you want to use</param>
		/// <param name="WindowsForm">Window Object</param>
		public void InitializeVoice(string AppName, ISynchronizeInvoke WindowsForm) 
        {     
			//By default all calls to this procedure will be a no-op if the Voice Provider is empty
			if (!isVoiceProviderEmpty && _vp != null)
			{
                _vp.InitializeVoice(AppName, WindowsForm);  
			}
		}
		
		/// <summary>
		/// Return an interface that allows you to send commands to the Voice Compiler
		/// </summary>
		public ISendToVoice Voice
		{    
			get
			{
				//When the voice framework is initialized, and the voice object is requested, then it will be given.
				//Otherwise, an empty voice object will be returned.
				if( !isVoiceProviderEmpty && _vp != null)
				{
                    if (_vp.Voice != null)
                        return _vp.Voice;
                    else
                        return new EmptySendToVoice();
				}
				else
				{
					return new EmptySendToVoice();
                }
			}
		}

		/// <summary>
		/// Is everything initialized?
		/// </summary>
		/// <returns>True if everything is initialized correctly</returns>
		public bool VoiceIsInitialized()
		{
			if( !isVoiceProviderEmpty && _vp != null)
			{
				return _vp.VoiceIsInitialized();
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Jump to a certain window within the context of voice
		/// </summary>
		/// <param name="HWnd">Window Handle of the window that we would like to bring up in the voice context</param>
		/// <returns>True if Voice can activate the window</returns>
		public bool ActivateWindow(IntPtr HWnd)
		{
			if( !isVoiceProviderEmpty && _vp != null)
			{
				return _vp.ActivateWindow(HWnd);
			}
			else
				return false;
		}

		#region IVoiceProvider01 Members
		/// <summary>
		/// This function tests whether the provider supports IVoiceProvider01 interface 
		/// </summary>
		/// <returns>Is IVoiceProvider01 supported</returns>
		public bool SupportVoiceProInterface01()
		{
			if(!isVoiceProviderEmpty && _vp != null && _vp is IVoiceProvider01)
			{
				return ((IVoiceProvider01)_vp).SupportVoiceProInterface01();
			}
			else
				return false;
		}

		/// <summary>
		/// To query the version of VoicePro if the provider supports IVoiceProvider01 
		/// </summary>
		/// <returns>VoicePro version in text format</returns>
		public string GetVoiceProVersion()
		{
			if (!isVoiceProviderEmpty && _vp != null && _vp is IVoiceProvider01)
				return ((IVoiceProvider01)_vp).GetVoiceProVersion();
			else
				return "0.0.0.0";
		}
   
		/// <summary>
		/// To query the version of VoicePro in integer values if the provider supports IVoiceProvider01
		/// </summary>
		/// <param name="nMajor">[out] Major version</param>
		/// <param name="nMinor">[out] Minor version</param>
		/// <param name="nSub">[out] Sub version</param>
		/// <param name="nBuild">[out] Build number</param>
		public void GetVoiceProVersion(out int nMajor, out int nMinor, out int nSub, out int nBuild)
		{
			nMajor = 0;
			nMinor = 0;
			nSub = 0;
			nBuild = 0;

			if (!isVoiceProviderEmpty && _vp != null && _vp is IVoiceProvider01)
				((IVoiceProvider01)_vp).GetVoiceProVersion(out nMajor, out nMinor, out nSub, out nBuild); 
		}
		#endregion
	}
	#endregion


}
