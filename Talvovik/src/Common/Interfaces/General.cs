using System;
using System.Collections.Generic;
using System.Drawing;
using Talvovik.Common.Geometry;

namespace Talvovik.Common.Interfaces
{
	/// <summary>
	/// These values are ordinals. If they are persisted or exchanged as numbers, reordering or
	/// inserting members changes their meaning.
	/// </summary>
	public enum RegistrationImportType
	{
		ImportOPD,
		ImportFixed,
		ImportMoving,
		ImportXor,
		UpdateMatrix,
		Register,
		ImportReferenceSTL,
		RegisterByPoint,
		ImportLinked,
		RequestData,
        ImportCADReference,
        ImportArticulatorMoving
	}

    public enum ContinuesLockState { None, Pending, Activated }
    public interface IFilterBeanIndexProvider
    {
        int PSRBFilterBeanIndex { get; }
        int BITSetFilterBeanIndex { get; }
    }

    #region Delegates
    /// <summary>
    /// The parent is the container whose children changed, and entities holds every child affected
    /// in that one action.
    /// </summary>
    public delegate void OnEntityActionEventHandler<T>(IHasIDContainer parent, IEnumerable<T> entities);

    public delegate void HasIdEventHandler(object sender, IHasID entities);

	public delegate void HasIdChildEventHandler(object sender, IHasIDContainer entity, IHasID child);

	/// <summary>
	/// With params, the handler may receive zero, one or several containers in a single call.
	/// </summary>
	public delegate void HasIdContainersEventHandler(object sender, params IHasIDContainer[] entities);

    public delegate void HasIdContainerEventHandler(object sender, IHasIDContainer entity);

	public delegate void GenericEventHandler<T>(object sender, T entity);

	public delegate void ScanObjectEventHandler<T>(IScanObjectGeneric obj, T args);

	/// <summary>
	/// With the contravariant T, a handler written for the base args type also fits events with
	/// derived args.
	/// </summary>
	public delegate void RawDataSenderHandler<in T>(IRawDataSender sender, T handlerArgs) where T:RawDataSenderHandlerArgs;
	#endregion Delegates

	#region Interfaces

	public interface IGuiItemProps
	{
		string Caption { get; set; }
		string Image { get; set; }
		string SmallImage { get; set; }
		string SuccessImage { get; set; }
		string FailedImage { get; set; }
		bool Visible { get; set; }
	}

    /// <summary>
    /// The constraint ensures Properties can be cloned before editing, without touching the shared
    /// copy.
    /// </summary>
    public interface IGUIProperties<T> : IGuiItemProps where T : ITypedCloneable<T>
    {
        T Properties { get; }
    }

	/// <summary>
	/// Has an ID and contains objects with IDs
	/// </summary>
	public interface IHasIDContainer : IHasID
	{
		/// <summary>
		/// Children of this element
		/// </summary>
		IList<IHasID> Items { get; }

		/// <summary>
		/// Find an item in his object with the same ID as obj
		/// </summary>
		/// <param name="obj">An object to look for</param>
		/// <returns>Null or the object in his Objects with the same ID as obj</returns>
		IHasID FindItemByID(IHasID obj);
        /// <summary>
        /// This is the object to lock while enumerating or changing Items.
        /// </summary>
        object SyncObject { get; }
	}

    /// <summary>
    /// Notifies about children being added or removed
    /// </summary>
    public interface IChildrenNotifier<T>
    {
        event OnEntityActionEventHandler<T> OnChildrenRemoved;
        event OnEntityActionEventHandler<T> OnChildrenAdded;
    }

    /// <summary>
    /// A list that notifies when children are added or removed.
    /// </summary>
    public interface IChildrenNotifierList<T> : IList<T>, IChildrenNotifier<T>
    {
    }

	public interface IOverridingCommand : ICommand
	{
		bool IsActive { get; }
	}

	public interface IIDProvider
	{
		int GetUniqueID();
		int GetCurrentGeneration();
		int GetCurrentCoordinatesSystemGeneration();
	}

  public interface ICSGenerationUpdater
    {
        int IncrementCSGeneration();
    }

	public interface IRawDataSender
	{
		/// <summary>
		/// Sent raw data.
		/// </summary>
		event RawDataSenderHandler<RawDataSenderHandlerArgs> OnSentRawData;
		/// <summary>
		/// Raw data received.
		/// </summary>
        event RawDataSenderHandler<RawDataSenderHandlerArgs> OnReceivedRawData;

		/// <summary>
		/// Sends data.
		/// </summary>
		/// <param name="data">The data to send.</param>
		/// <param name="busyLoopSleepTime">The time to sleep while busy.</param>
		void SendData(string data,int busyLoopSleepTime);

		/// <summary>
		/// Reads data.
		/// </summary>
		/// <param name="dataRequest">The request for data.</param>
		/// <param name="busyLoopSleepTime">The time to sleep while busy.</param>
		/// <returns>The data received.</returns>
		string ReceiveData(string dataRequest,int busyLoopSleepTime);
	}

	public interface IReadOnlyControl {
		void SetReadOnly(bool readOnly);
	}

	/// <summary>
	/// ID (used when searching in containers)
	/// </summary>
	public interface IHasID
	{
		/// The ID of the object
		int ID { get; }
	}

	public interface ICommand
	{
		string Caption { get; }
		bool Enabled { get; }
		void Execute();
	}

	public interface ICommand<T>
	{
		bool Enabled { get; }

		void Execute(T p);
	}

	public interface IUniqueCommand<T>
	{
		string Caption { get; }

		bool Enabled(T p);

		void Execute(T p);
	}

	/// <summary>
	/// Common properties for strategy/scanner configuration
	/// </summary>
	public interface IScannerConfigurationProperties
	{
		/// <summary>
		/// The configuration name
		/// </summary>
		string Name { get; }
	}

	/// <summary>
	/// Common properties for strategy/scanner configuration
	/// </summary>
    public interface IStrategyConfigObjectProperties : IScannerConfigurationProperties, ITypedCloneable<IStrategyConfigObjectProperties>
    {
        /// <summary>
        /// Indicates whether the object is visible in GUI
        /// </summary>
        bool Visible { get; }
    }

    /// <summary>
    /// Add clone functionality
    /// </summary>
    public interface ITypedCloneable<T>
    {
        /// <summary>
        /// create a copy of this object
        /// </summary>
        /// <returns>creted object</returns>
        T Clone();
    }



	/// <summary>
	/// Region strategy configuration properties
	/// </summary>
	public interface IRegionStrategyConfigProps : IStrategyConfigObjectProperties
	{
		string Caption { get; set; }

		string Key { get; set; }

        MirrorKind MirrorKind { get; set; }

		bool FillHoles { get; set; }

		float TiltAngle { get; set; }

		float RotateAngle { get; set; }

		PointF SplineInflateFactor { get; set; }

		Point3D MinSlice { get; set; }

		Point3D MaxSlice { get; set; }

		float ZShift { get; set; }

		float GlobalTopTrim { get; set; }

        float ObjectHeightTrim { get; set; }

        bool SliceAfterTransform { get; set; }

        bool IgnoreDataDistortionOnHigh { get; set; }
        float ShiftAngleFromPinPath { get; set; }


        bool RequireExpand { get; set; }
        float AddLength { get; set; }
    }

	public interface IPrefixSessionProvider
	{
		string SessionPrefix { get; }
    }
	
	/// <summary>
	/// Holds ets of configuration objects
	/// </summary>
	public interface IObjectPropertiesCreator<T> where T : ITypedCloneable<T>
	{
		/// <summary>
		/// perform a reload, creates default configuration objects
		/// </summary>
		void Reload();

		/// <summary>
		/// Read the specified configuration object settings
		/// </summary>
		/// <param name="key">the object key</param>
		/// <param name="category">configuration category</param>
		/// <returns>the read configuration</returns>
		T ReadObjectProperties(string key, string category);

		/// <summary>
		/// Read specified category configuration objects
		/// </summary>
		/// <param name="category">specified categories</param>
		/// <returns>the read configuration objects</returns>
		IEnumerable<T> ReadAllObjectProperties(params string[] category);
	}

	/// <summary>
	/// Contains sets of configurtion objects
	/// </summary>
	public interface IObjectPropertiesRegistry<T> where T : ITypedCloneable<T>
	{
		/// <summary>
		/// add a configuration
		/// </summary>
		/// <param name="key">the object key</param>
		/// <param name="defaultProps">the configurationa to add</param>
		void Add(string key, T defaultProps);

		/// <summary>
		/// remove sepcified configiration
		/// </summary>
		/// <param name="key">configuration key</param>
		void Remove(string key);

		/// <summary>
		/// register a configurtion atribute as valid
		/// </summary>
		/// <param name="name">Attribute name</param>
		/// <param name="value">Attribute value</param>
		void RegisterValidAttribute(string name, string value);

		/// <summary>
		/// get the specified configuration object
		/// </summary>
		/// <param name="key">Configuration key</param>
		/// <param name="category">Configuration category</param>
		/// <returns>The specified configuration object</returns>
		T GetProperties(string key, string category);
	}

    public interface ISessionDirProvider
    {
        string SessionDirectoryName { get; }
        void Reset();
    }

    /// <summary>
	/// Provides data collection handling functionality
	/// </summary>
	public interface IScanObjectGeneric : IHasIDContainer
	{
		/// <summary>
		/// Presumably the smallest ScansCount the object accepts.
		/// </summary>
		int MinScanNumber { get; }

		int ScansCount { get; set; }

		/// <summary>
		/// The scanning data state
		/// </summary>
        event ScanObjectEventHandler<EventArgs> OnObjectStateChanged;

		IObjectState State { get; set; }
		/// <summary>
		/// Same member as IHasIDContainer.SyncObject. An implementation can serve both with a
		/// single member.
		/// </summary>
		object SyncObject { get; }

		string ObjectType { get; }

        bool SupportsPostProcessing { get; }
	}

	/// <summary>
	/// Provides data collection handling functionality
	/// </summary>
	public interface IScanObjectGenericRegions<RegionType> : IScanObjectGeneric where RegionType : IHasID
	{
		/// <summary>
		/// Data collection regsions
		/// </summary>
		IChildrenNotifierList<RegionType> Regions { get; }


		/// <summary>
		/// A template for the file names of a single region's data.
		/// </summary>
		string GetRegionFileNameTemplate(RegionType region);
    }

  /// <summary>
	/// Represents a single state
	/// </summary>
	public interface IObjectState
  {
		/// <summary>
		/// Whether we show "progress" i.e. not "finished" etc
		/// </summary>
		bool ShowProgress { get; }

		/// <summary>
		/// A friendly representing the state
		/// </summary>
		String DisplayString { get; }

		/// <summary>
		/// The estimated time to reach a state
		/// </summary>
		/// <returns>The estimated time to reach a state</returns>
		TimeSpan GetEstimatedTime();
	}

	/// <summary>
	/// Handles STL data
	/// </summary>
	public interface IStlData : IHasID
	{
		string FileName { get; }
		IHasID Parent { get; }
		IHasID[] Regions { get; }
	}

    public interface IMHAxisController : IDisposable
    {
        void Init();
        void EnableLimitSwitch(bool enable, bool leftLimitSwitch);
        bool IsLeftSwitchOn();
        bool IsRightSwitchOn();
        int GetPositionInCounts();
        void SetAbsolutePosition(int counts);
        void SetRelativePosition(int counts);
        void GetVersions(out int softwareVersion, out string hardwareVersion);
        void InitPosition();
        byte MotorIndex { get; }
        bool UseKinematicTriangle { get; }
        object SyncObject { get; }
        bool GetLimitSwitchState();
        bool IsEmergencyStop();
        void SetEmergencyStop();
        /// <summary>
        /// Takes the shift after homing, the shift before homing, the homing speed, and a flag that
        /// skips the move after the home shift.
        /// </summary>
        void Home(int homeShift, int beforeHomeShift, float homeSpeed, bool afterHomeShiftMotionDisabled);
        void Stop();
        void SetMaxSpeed(float value);
        float GetMaxSpeed();
        void SetMaxAcceleration(float value);
        float GetMaxAcceleration();
        bool IsInMotion();
        bool CanMove();
        bool GetHomeState();
        void EnablePosLimitSwitch(bool enable);
        bool GetPosLimitSwitchStatus();
        void EnableNegLimitSwitch(bool enable);
        bool IsInFlip();
        bool IsFlipped();
        void FlipAxis(int homeShift);
    }

    public interface IMHCommandSender : IDisposable
    {
        void Init();
    }


	public interface IMotionControllerParamsProperties
	{
		/// <summary>
		/// Required fw version of motion controller.
		/// </summary>
		string ControllerValidFwVersion { get; set; }

		/// <summary>
		/// "Driver" name
		/// </summary>
		string CommandSenderType { get;}

		/// <summary>
		/// Name of controller
		/// </summary>
		string Name { get;}

		/// <summary>
		/// sub types of motion controllers that are "compatible" with this one.
		/// also using to produce a joined type name.
		/// </summary>
		string Type { get;}
	}

	/// <summary>
	/// Generic interface for model holder title maximum angle provider (depending on design)
	/// </summary>
	public interface IMotoHolderTiltMaxAngleProvider
	{
		/// <summary>method to return tilt maximum angle.</summary>
		/// <returns>maximum angle for different model holder legacy designs.</returns>
		float GetMaxAngle();
        float MaxTiltAngle { get; }

		/// <summary>method to return tilt maximum angle depending on elevation and tilt</summary>
		/// <param name="actualElevation">actual elevation</param>
		/// <param name="tiltAngle">tilt angle</param>
		/// <param name="isValid">whether elevation and tilt angles are in valid ranges</param>
		/// <returns>tilt maximum angle.</returns>
		float GetMaxAngle(float actualElevation, float tiltAngle, out bool isValid);
	}

	public interface ILocalizationItem : ITypedCloneable<ILocalizationItem>
	{
		string ID { get; set; }
	}

	/// <summary>
	/// Provides a common interface for all devices. i.e. scaleer, turntable etc.
	/// </summary>
	public interface IDevice
	{
		/// <summary>
		/// Whether we can use this device
		/// </summary>
		/// <returns>Whether we can use this device</returns>
		bool IsAlive();
	}

	public interface IModuleDescription
	{
		string Caption { get; }
		string Description { get; }
		string ErrorString { get; set; }
		byte AdditionalTaskState { get; set; }
	}	

    /// <summary>
    /// A system module with load, init and unload stages
    /// </summary>
    public interface ISystemModule<ContextType>
    {
        /// <summary>
        /// Load, Init and AfterInit take the same context. Each stage can append module
        /// descriptions to the shared list, for example to report errors.
        /// </summary>
        void Load(ContextType context, ref List<IModuleDescription> descriptionList);
        void Init(ContextType context, ref List<IModuleDescription> descriptionList);
        void AfterInit(ContextType context, ref List<IModuleDescription> descriptionList);
        void Unload(ContextType context);
    }

	/// <summary> 
	/// Represents an object that can tell a device to display its context menu
	/// </summary>
	public interface IContextMenuProvider
	{
		/// <summary>
		/// Display the context menu at the given point *Relative the the control calling this function
		/// </summary>
		void ShowContextMenu(Point position);
	}

	public interface IParamsStorage
	{
		/// <summary>
		/// The version is written alongside the values, and DeserializeData hands it back so the
		/// reader can interpret the layout.
		/// </summary>
		void SerializeData(UInt16 version, params Int32[] values);
		Int32[] DeserializeData(out UInt16 version);
		void SaveToEEPROM();
		void BurnDSHWKey(Int32[] keyInts);
		Int32[] LoadDSHWKey();
		void SerializeTMirrorBallParameter(Int32 ballPositionForMirrorT);
		/// <summary>
		/// The argument is the position of the T mirror ball parameter inside the stored data.
		/// </summary>
		Int32 DeserializeTMirrorBallParameter(Int32 ballTMirrorPositionInData);
		void SerializeControllerType(Int32 controllerType);
		/// <summary>
		/// The argument is the position of the controller type inside the stored data.
		/// </summary>
		Int32 DeserializeControllerType(Int32 controllerTypePositionInData);
	}

	public interface IButton
	{
		/// <summary>
		/// true to enable the button; otherwise, false. The default is true
		/// </summary>
	    bool Enabled { get; set; }
	    string Text { get; set; }
	    Image Image { get; set; }
	}

	public interface IClientApplicationLocalizationManager
	{
		void LoadLocalizedResources(string localizedResourcePath, string culture);
		string GetLocalizedValue(string key);
		Size GetLocalizedStringSize(string key);

		System.Globalization.CultureInfo CreateCultureInfoFromID(string language);

	}


    public interface IObjectStateHandler
    {
        void HandleObjectChanged(params IHasID[] obj);

        void HandleRemoveChild(IHasIDContainer parent, IHasID obj);

        void HandleChildChanged(IHasIDContainer obj, IHasID child);

        event HasIdContainerEventHandler OnObjectCreated;

        event HasIdContainersEventHandler OnObjectChanged;

        event HasIdChildEventHandler OnChildChanged;
    }

    /// <summary>
    /// Handles the selection of an item
    /// </summary>
    public interface ISelectionHandler<T>
    {
        T Selected { get; }

        void HandleSelectionChanged(T selected);

        event GenericEventHandler<T> OnSelectionChanged;
    }

    /// <summary>
    /// Logs time spans
    /// </summary>
    public interface ITimeLogger : IDisposable
    {
        void LogTime(TimeSpan span);
        TimeSpan GetTime();
    }

    public interface IBusyHandler
    {
        event Action<bool> OnBusyChange;
        void Start();
        void Stop();
    }

    public interface IScanningStateProvider
    {
        /// <summary>
        /// Raised when ContinuesLockState changes between None, Pending and Activated.
        /// </summary>
        event EventHandler ContinuesLockStateChanged;
        bool IsScanning { get; }
        ContinuesLockState ContinuesLockState { get; set; }
    }

    public interface IDeleteHandler
    {
        void Delete(IHasIDContainer entity);

        event HasIdContainerEventHandler OnBeforeObjectDeleted;

        event HasIdContainerEventHandler OnObjectDeleted;

        event EventHandler OnAllCleared;
    }

    /// <summary>
    /// CanHandle, inherited from IEntityHandler, tells whether Handle can build an entity from the
    /// argument.
    /// </summary>
    public interface IEntityCreator<Argument, Entity> : IEntityHandler<Argument>
    {
        /// <summary>
        /// creates an Entity basing on the Argument
        /// </summary>
        Entity Handle(Argument arg);
    }

    public interface IEntityHandler<Argument>
    {
        /// <summary>
        /// a prototype to check if an entity is possible
        /// </summary>
        /// <returns>true if it is possible</returns>
        bool CanHandle(Argument arg);

    }

    public interface IShowHideForm
    {
        void SetTopMostVisible();
        bool IsEnabled();

    }

    public interface IViewAreaSizeChanged
    {
        void ViewAreaSizeChanged();
    }

    public interface IHaspAPI : IDisposable
    {
        void VerifySupportedType(string objectType, string modelType);
        void Init();
        void VerifyUniqueIdentifier();
        void VerifyUniqueIdentifier(bool supportEventHandling);
    }
    #endregion Interfaces
}
