using System;
using System.Threading;
using Dbg = System.Diagnostics;
using RalnoVia.Apps;
using RalnoVia.OEM;
using RalnoVia.Registration;
using RalnoVia.Registration.BeyondMedia;

namespace RalnoVia.BeyondMedia
{
	/// <summary>
	/// Keeps the registration status, OEM code, trial days and feature values up to date.
	/// </summary>
	public class FeatureManager
	{
		#region Public Members

		/// <summary>
		/// Access to the current registration status object
		/// </summary>
		public RegistrationStatus	Status		{ get { return _status; } }

		/// <summary>
		/// Access to the OEM code for this installation
		/// </summary>
		public OEMCode				OEM			{ get { return _code; } }

		/// <summary>
		/// Access to the number of trial days remaining
		/// </summary>
		public int					TrialDaysRemaining
		{
			get { return _trialDays; }
		}
		#endregion


		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="FeatureManager"/> class.
		/// </summary>
		public FeatureManager()
		{
			// These are the values until UpdateModeState first runs: no OEM code, an expired trial
			// and zero days.
			_code = OEMCode.None;
			_status = RegistrationStatus.NotRegisteredTrialExpired;
			_trialDays = 0;
		}
		#endregion Constructors

		
		#region Private Methods
		/// <summary>
		/// Fill in all auto-updating fields of the instance
		/// </summary>
		private void FeatureUpdateProc()
		{
			/// The thread will run until it is asked to stop
			try
			{
				DateTime lastUpdateTime = DateTime.Now;
				// _SYNC_INTERVAL is read here as minutes: 5 minutes between refreshes.
				TimeSpan updateInterval = TimeSpan.FromMinutes(_SYNC_INTERVAL);

				while (!_stopThread)
				{
					DateTime currentTime = DateTime.Now;
					// The 100 ms sleep below lets a stop request be noticed quickly, while a
					// refresh runs only after more than 5 minutes have passed.
					if (currentTime - lastUpdateTime > updateInterval)
					{
						UpdateModeState();
						// The time is taken after the refresh, so the interval counts from the end
						// of the last update.
						lastUpdateTime = DateTime.Now;
					}

					/// Release CPU while waiting
					Thread.Sleep(100);
				}
			}
			catch (ThreadAbortException)
			{
				/// Supress any exceptions relating to thread aborting
				Thread.ResetAbort();
			}
			
			// Clearing the flag on exit is the signal StopThread waits for; it is reset after a
			// requested stop and after an abort alike.
			_stopThread = false;
		}

		/// <summary>
		/// Sets member variable that makes thread finish
		/// </summary>
		private void StopThread()
		{
			if (_updateThread == null)
				return;

			_stopThread = true;

			DateTime startWaiting = DateTime.Now;
			// _SYNC_INTERVAL is read here as seconds, so StopThread waits at most 5 seconds.
			TimeSpan timeout = new TimeSpan(0, 0, (int)_SYNC_INTERVAL);

			// Wait for the thread to finish itself
			while (DateTime.Now-startWaiting <= timeout && _stopThread)
				Thread.Sleep(10);

			// A flag that is still set means the thread never reached its exit within the timeout.
			if (_stopThread)
				Dbg.Trace.WriteLine("WARNING: Could NOT stop the Feature Manager thread!");

			// The reference is dropped even if the thread is still running, so a second Dispose
			// returns at once.
			_updateThread = null;
		}
		#endregion Private Methods
		

		#region Public Methods

		/// <summary>
		/// Initialize the feature manager.
		/// </summary>
		public void Initialize()
		{
			//Setup the data
			_registrationManager = new BeyondMediaRegistration();
			_featureSet			 = new BeyondMediaFeatureSet();

			//Update our internal state
			UpdateModeState();

			//If we are still unregistered. Try starting your trial
			if (_status == RegistrationStatus.NotRegistered)
			{
				try
				{
					// A failed trial start is ignored; the state is read again below either way.
					_registrationManager.TryStartingTrial();
				}
				catch (Exception)
				{}
				UpdateModeState();
			}

			//Start the update thread
			_updateThread = new Thread(new ThreadStart(this.FeatureUpdateProc));
			_updateThread.Name = "Feature Update Thread";
			_updateThread.Priority = ThreadPriority.Lowest;
			// The thread starts only after the first state read, so its first refresh comes about
			// 5 minutes after Initialize.
			_updateThread.Start();
		}


		/// <summary>
		/// Dispose us
		/// </summary>
		public void  Dispose()
		{
			StopThread();
		}

		/// <summary>
		/// Register the registration manager using a provided product key.
		/// </summary>
		/// <param name="productKey"></param> Valid product key in string form.
		/// <returns>if successful </returns>
		public bool Register(string productKey)
		{
			//Attempt to register
			try
			{
				// On failure the cached state is left untouched.
				_registrationManager.Register(productKey);
			}
			catch
			{
				return false;
			}

			//If successful, update the state
			UpdateModeState();
			return true;
		}


		/// <summary>
		/// Synchronize with the .NET to update licensing information.
		/// </summary>
		public bool SyncLicenseMode()
		{
			try
			{
				// On failure the cached state is left untouched.
				_registrationManager.SynchronizeWithDotNet();
			}
			catch
			{
				return false;
			}
			UpdateModeState();
			return true;
		}


		/// <summary>
		/// Get the latest mode and OEM code information from the registration system.
		/// </summary>
		public void UpdateModeState()
		{
			//Lock the state
			lock (this)
			{
				//Registration status
				_registrationManager.GetStatus(ref _status);
				// The fields and the feature set are updated under one lock, so feature readers
				// never see a status from one refresh and an OEM code from another.
				_featureSet.SetStatus(_status);

				//OEM code
				_registrationManager.GetOEMCode(ref _code);
				_featureSet.SetOEMCode(_code);

				//Days remaining
				_registrationManager.GetTrialDaysRemaining(ref _trialDays);
			}
		}


		/// <summary>
		/// Gets the product key from the registration manager
		/// </summary>
		/// <param name="productKey"></param>
		/// <returns>true if retrieved successfully, otherwise false</returns>
		public bool GetProductKey(out string productKey)
		{
			//Default to null in case of failure
			productKey = null;

			//Attempt to get the product key.
			try
			{
				_registrationManager.GetProductKey(ref productKey);
			}
			catch
			{
				return false;
			}
			return true;
		}


		/// <summary>
		/// Return an URLEncoded product key
		/// </summary>
		/// <param name="productKey"></param>
		public void GetProductKeyEncoded(out string productKey)
		{
			productKey = null;
			throw new Exception("Not implemented");
		}


		/// <summary>
		/// Return the license as a UUEncoded string.
		/// </summary>
		/// <param name="license"></param>
		public bool GetNetworkLicense(out string license)
		{
			//Default to null in case of failure
			license = null;

			//Attempt to get the license string
			try
			{
				_registrationManager.GetNetworkLicense(ref license);
			}
			catch
			{
				return false;
			}
			return true;
		}


		/// <summary>
		/// Access the current feature value for the given feature name.
		/// </summary>
		/// <param name="featureName"></param>
		/// <param name="featureValue"></param>
		public bool GetFeature(string featureName, out string featureValue)
		{
			//Default to null if not found
			featureValue = null;

			//Ask the feature list if possible
			try
			{
				// This is the same lock UpdateModeState takes, so a lookup never runs during a
				// refresh.
				lock (this)
				{
					// Any exception, including one from a null feature set before Initialize, ends
					// in the false return below.
					return _featureSet.GetFeature(featureName, ref featureValue);
				}
			}
			catch
			{}
			return false;
		}


		/// <summary>
		/// Access the current feature value as a bool for the given feature name.
		/// </summary>
		/// <param name="featureName"></param>
		/// <param name="featureValue"></param>
		public bool GetFeatureAsBool(string featureName, out bool featureValue)
		{
			//Default to false if not found
			featureValue = false;

			//Ask the feature list if possible
			try
			{
				lock (this)
				{
					return _featureSet.GetFeatureAsBool(featureName, ref featureValue);
				}
			}
			catch
			{}

			return false;
		}


		/// <summary>
		/// Access the current feature value as an int for the given feature name.
		/// </summary>
		/// <param name="featureName"></param>
		/// <param name="featureValue"></param>
		public bool GetFeatureAsInt(string featureName, out int featureValue)
		{
			//Default to zero if not found
			featureValue = 0;

			//Ask the feature list if possible
			try
			{
				lock (this)
				{
					return _featureSet.GetFeatureAsInt(featureName, ref featureValue);
				}
			}
			catch
			{}

			return false;
		}
		#endregion Public Methods

		#region Private Fields
		public const string QS_TRIALKEY = "?pk=";

		private const long _SYNC_INTERVAL = 5;
		private bool _stopThread = false;
		
		//Registration manager
		private BeyondMediaRegistration		_registrationManager;

		//Feature set using the current license mode
		private BeyondMediaFeatureSet		_featureSet;

		//OEM code
		private OEMCode						_code;

		//Current mode
		private RegistrationStatus			_status;

		//Trial days
		private int							_trialDays;
		private Thread							_updateThread;
		#endregion
	}


	/// <summary>
	/// Singleton feature manager instance.
	/// </summary>
	public sealed class SingletonFeatureManager : FeatureManager
	{
		/// <summary>
		/// Singleton constructor
		/// </summary>
		public SingletonFeatureManager ()
		{}

		public static SingletonFeatureManager Instance = new SingletonFeatureManager();
	}
}
