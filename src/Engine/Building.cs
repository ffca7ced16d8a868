/*
 * Drives a grid building through preview, construction, normal use, upgrade and demolition as
 * scheduler routines, each of which waits on an absolute completion time. DefaultBehaviour takes a
 * placed or reloaded building from Preview through Constructing to Normal, UpgradeBehaviour raises
 * the level one step, and DemolishBehaviour ends by destroying the tile. State, level, completion
 * times and the upgrade flag are written in OnSerialize and read in OnDeserialize, after which
 * OnDeserialized restarts the routines that were running. Counters shared by every building of the
 * same name live in GameState and are adjusted by the construction, upgrade and demolish hooks.
 * Each phase runs its protected On* hook before its public delegate.
 */
using System.Collections;
using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Scheduling;
using UnityEngine;

namespace Engine {
	[RequireComponent(typeof(GridTile))]
	[RequireComponent(typeof(Serializing))]
	public partial class Building : MonoBehaviour {
			
		public const string DemolishIconKey = "Demolish";
		public const int DemolishIconPriority = 1000;

		public const string LevelIconKey = "Level";
		public const int LevelIconPriority = 100;

		/// <summary>
		/// Shared by every building and starts true, so level icons stay hidden until
		/// SetLevelIconsHidden(false, grid) is called.
		/// </summary>
		protected static bool levelIconsHidden = true;

		public const string UpgradeIconKey = "Upgrading";
		public const int UpgradeIconPriority = 1000;

		public const string ActivateIconKey = "Activatable";
		public const int ActivateIconPriority = 999;
		
		[SelfReference]
		public Serializing serializing;

		protected GameObject _constructionGameObject;
		protected Renderer _constructionGameObjectRenderer;
		protected Collider2D _constructionGameObjectCollider2D;

		[SelfReference]
		public GridTile _tile;
		/// <summary>
		/// Absolute completion times restored from a save; -1 means none was loaded, so the wait
		/// routines compute a fresh deadline.
		/// </summary>
		private double constructedTime = -1, demolishedTime = -1;

		private int currentLevel;
		/// <summary>
		/// Absolute time at which the running upgrade ends; -1 when no upgrade deadline is set.
		/// </summary>
		private double upgradedTime = -1;
		/// <summary>
		/// True from the start of UpgradeBehaviour until the level has been raised; OnSerialize
		/// stores upgradedTime only while it is set.
		/// </summary>
		private bool isUpgrading;

		private BuildingState _state;
		private bool _isBuiltImmediately;

		/// <summary>
		/// Inner wait routines whose Current holds the completion time; each is non-null only while
		/// its wait runs, and is read for time left and for saving.
		/// </summary>
		IEnumerator constructionEnumerator, upgradeEnumerator, demolishEnumerator;
		/// <summary>
		/// Outer phase routines handed to the scheduler, kept so OnDestroy can stop them.
		/// </summary>
		IEnumerator 
			_constructionBehaviour,
			_upgradeBehaviour,
			_demolishBehaviour,
			_defaultBehaviour;

		public delegate void BuildingEventHandler();

		public BuildingEventHandler UpgradeStartedEvent;
		
		public delegate void BuildingFinishedAtHandler(double timeDone);

		public BuildingFinishedAtHandler UpgradeCompletedEvent;
		public BuildingEventHandler ConstructionStartedEvent;
		public BuildingFinishedAtHandler ConstructionCompletedEvent;
		public BuildingEventHandler DemolishStartedEvent;
		public BuildingEventHandler DemolishCompletedEvent;

		public delegate void LevelChangedEventHandler(Building building, int level);

		public event LevelChangedEventHandler LevelChangedEvent;

		public Renderer Renderer { get; private set; }

		public static bool LevelIconsHidden {
			get { return levelIconsHidden; }
		}

		/// <summary>
		/// Acts only on a real change, then makes every building on the grid redraw its level icon
		/// under the new setting; empty tiles are skipped.
		/// </summary>
		public static void SetLevelIconsHidden(bool hidden, Grid grid) {
			if (hidden != levelIconsHidden) {
				levelIconsHidden = hidden;

				UnityAssert.Assert(grid != null, "SetLevelIconsHidden given null grid");

				foreach (GridTile tile in grid.Tiles) {
					if (tile == null) {
						continue;
					}

					Building building = tile.GetComponent<Building>();
					if (building != null) {
						building.UpdateLevelIcon(building.CurrentLevel);
					}
				}
			}
		}

		public virtual Currencies PurchasePrice {
			get { return Props.ConstructionCost; }
		}

		public virtual bool IsUnlocked {
			get {
				return true;
			}
		}

		public int CurrentLevel {
			get {
				return currentLevel;
			}
		}

		/// <summary>
		/// MaximumLevel is the highest reachable level, so a building at level 0 with MaximumLevel
		/// 2 can upgrade twice.
		/// </summary>
		public virtual bool CanUpgrade {
			get { return currentLevel < Props.MaximumLevel; }
		}

		public bool IsUpgrading {
			get { return isUpgrading; }
		}

		public double UpgradeTimeLeft {
			get {
				// Reports zero whenever no upgrade wait is active, including right after
				// FinishUpgrade clears the enumerator.
				if (upgradeEnumerator != null) {
					return Scheduler.TimeLeft(upgradeEnumerator);
				} else {
					return 0;
				}
			}
		}

		public virtual Currencies UpgradeCost {
			get { return Props.UpgradeCost(currentLevel); }
		}

		public virtual long UpgradeTime {
			get { return Props.UpgradeTime(currentLevel); }
		}

		/***********************
		 * Counts and CountsPerLevel
		 ***********************/
		public int Count {
			get {
				// Unset keys read as 0, so a building name that was never built has a count of 0.
				return GameState.Instance.GetValue(CountKey(), 0);
			}
			protected set {
				GameState.Instance.SetValue(CountKey(), value);
			}
		}

		public int CountPerLevel(int level) {
			return GameState.Instance.GetValue(CountPerLevelKey(level), 0);
		}

		protected void SetCountPerLevel(int level, int val) {
			GameState.Instance.SetValue(CountPerLevelKey(level), val);		
		}

		public int MaxReachedLevel {
			get {
				return GameState.Instance.GetValue(MaxReachedLevelKey(), 0);
			}
			protected set {
				GameState.Instance.SetValue(MaxReachedLevelKey(), value);
			}
		}

		public virtual bool IsBuiltImmediately {
			get{ return _isBuiltImmediately; }
		}

		public virtual void ClickHandler(GameObject target) {}

		//
		// state handling
		//
		public BuildingState state {
			get { return _state; }
			protected set {
				if (_state != value)
				{		
					_state = value;
				}
			}
		}

		public virtual bool CanRelocate
		{
			get { return true; }
		}

		// tile
		public GridTile Tile {
			get { return _tile; }
			private set { _tile = value; }
		}

		/// <summary>
		/// The level starts at 0 here; a later OnDeserialize replaces it with the saved level.
		/// </summary>
		protected virtual void Awake() {
			Tile = GetComponent<GridTile>();
			Renderer = GetComponent<Renderer>();
			currentLevel = 0;
		}

		protected virtual void Start() {
			AddBuildingClickHandler();
		}

		protected virtual void OnDestroy() {
			// Inner waits are stopped before the outer routines that yield them; each stop is
			// skipped when the scheduler is gone, leaving its field set.
			StopConstructionEnumerator();
			StopUpgradeEnumerator();
			StopDemolishEnumerator();

			StopConstructionBehaviour();
			StopUpgradeBehaviour();
			StopDemolishBehaviour();
			StopDefaultBehaviour();

			RemoveBuildingClickHandler();
		}

		//
		// serialization 
		//
		protected virtual void OnSerialize(IDictionary<string,object> values)
		{
			var s = state;
			// Stored as the enum's int value and cast back in OnDeserialize, so the enum members
			// must keep their numbers for old saves to load.
			values["state"] = (int)s;

			if(s == BuildingState.Constructing)
			{
				// A running wait supplies its own deadline; before the wait starts the deadline is
				// estimated as now plus the full construction time, and with zero construction
				// time no key is written.
				if(constructionEnumerator != null)
				{
					values["constructed"] = (double)constructionEnumerator.Current;
				}
				else if(Props.ConstructionTime > 0)
				{
					values["constructed"] = Timing.time + Props.ConstructionTime;
				}
			}

			if(s == BuildingState.Demolishing)
			{
				if(demolishEnumerator != null)
				{
					values["demolished"] = (double)demolishEnumerator.Current; 
				}
				else if(Props.DemolishTime > 0)
				{
					values["demolished"] = Timing.time + Props.DemolishTime; 
				}
			}

			// The level is always written, whatever the state.
			values["level"] = currentLevel;

			// Fallbacks in order: the stored deadline, the wait's own deadline, then now plus the
			// full upgrade time; if none applies no key is written. When not upgrading, any old
			// key is removed so a reload does not resume an upgrade.
			if (isUpgrading) {
				if (upgradedTime >= 0) {
					values["upgradedTime"] = upgradedTime;
				} else if (upgradeEnumerator != null) {
					Debug.LogWarning("upgradedTime shouldn't be less then 0");
					values["upgradedTime"] = (double)upgradeEnumerator.Current; 
				} else if (UpgradeTime > 0) {		
					Debug.LogWarning("upgradedTime shouldn't be less then 0");
					values["upgradedTime"] = Timing.time + UpgradeTime;
				} else {
					Debug.LogWarning("Cannot find what to store for 'upgradedTime'");
				}
			} else if (values.ContainsKey("upgradedTime")) {
				values.Remove("upgradedTime");
			}
		}

		protected virtual void OnDeserialize(Dictionary<string,object> values)
		{
			if(values.ContainsKey("state"))
			{
				// Completion times are taken only when they match the saved state; otherwise they
				// stay at -1.
				_state = (BuildingState)((int)values["state"]);

				//If any of them are available and perfect match the demolish or constructed state need them
				if (_state == BuildingState.Constructing && values.ContainsKey ("constructed")) {
					constructedTime = (double)values["constructed"];
				} 
				
				if (_state == BuildingState.Demolishing && values.ContainsKey("demolished")) { 
					demolishedTime = (double)values["demolished"];
				}
			}

			if (values.ContainsKey("level")) {
				currentLevel = (int)values["level"];
				// Listeners hear the restored level at once, before OnDeserialized restarts any
				// routine.
				FireLevelChangedEvent(currentLevel);
			}

			// The presence of the key alone marks an upgrade as in progress.
			if (values.ContainsKey("upgradedTime")) {
				upgradedTime = (double)values["upgradedTime"];
				isUpgrading = true;
			} else {
				upgradedTime = -1;
				isUpgrading = false;
			}
		}

		protected virtual void OnDeserialized()
		{
			// A building that was demolishing resumes DemolishBehaviour, which skips its start
			// step because the state is already Demolishing; any other state goes through
			// DefaultBehaviour, which finishes Constructing and does nothing for Normal.
			if(state == BuildingState.Demolishing)
			{
				Scheduler.Instance.StartRoutine(_demolishBehaviour = DemolishBehaviour());
			}
			else {
				Scheduler.Instance.StartRoutine(_defaultBehaviour = DefaultBehaviour());
			}

			UpdateLevelIcon(currentLevel);

			// A resumed upgrade keeps its saved deadline, because UpgradeBehaviour only sets a new
			// one when isUpgrading is false.
			if (isUpgrading) {
				Scheduler.Instance.StartRoutine(_upgradeBehaviour = UpgradeBehaviour());
			}
		}

		protected virtual void OnGridTileStatusChanged(GridTile.Status oldStatus)
		{
			// Only the move from Preview to Normal starts the default routine, which begins
			// construction if the building state is still Preview.
			if(oldStatus == GridTile.Status.Preview && _tile.status == GridTile.Status.Normal)
			{
				Scheduler.Instance.StartRoutine(_defaultBehaviour = DefaultBehaviour());
			}
		}

		protected virtual void OnGridTileHiddenChanged()
		{
			// While construction is shown, hiding the tile hides the scaffold's renderer and
			// collider; showing it turns them back on and keeps the tile's own renderer and
			// collider off until SetOriginalSprite restores them.
			if(_constructionGameObject != null)
			{
				if(_tile.hidden)
				{
					if(_constructionGameObjectRenderer != null)
					{
						_constructionGameObjectRenderer.enabled = false;
					}

					if(_constructionGameObjectCollider2D != null)
					{
						_constructionGameObjectCollider2D.enabled = false;
					}
				}
				else
				{
					if(_constructionGameObjectRenderer != null)
					{
						_constructionGameObjectRenderer.enabled = true;
					}
					
					if(_constructionGameObjectCollider2D != null)
					{
						_constructionGameObjectCollider2D.enabled = true;
					}

					if(Tile.Renderer != null)
					{
						Tile.Renderer.enabled = false;
					}
					
					if(Tile.Collider2D != null)
					{
						Tile.Collider2D.enabled = false;
					}
				}
			}

		}

		//
		// event handling 
		//
		protected virtual void OnUpgradeStarted() {}
		protected virtual void OnUpgradeCompleted(double upgradeCompletedTime)
		{
		}

		protected virtual void OnConstructionStarted() {}
		protected virtual void OnConstructionCompleted(double constructionCompletedTime)
		{
			// Counters rise only at completion, so a building still under construction is not
			// counted; the first House finished at level 0 sets its built count and its level-0
			// count to 1.
			int currentLevel = this.currentLevel;
			UpdateLevelIcon(currentLevel);

			Count = Count + 1;
			MaxReachedLevel = Mathf.Max(MaxReachedLevel, currentLevel);
			SetCountPerLevel(currentLevel, CountPerLevel(currentLevel) + 1);
		}

		protected virtual void OnDemolishStarted()
		{
			// Counters drop as soon as demolishing starts, undoing the increments made at
			// construction completion.
			int currentLevel = this.currentLevel;
			GridTileIcon bubble = GridTileIcon.Instance(this);
			bubble.RemoveIcon(UpgradeIconKey);

			Count = Count - 1;
			SetCountPerLevel(currentLevel, CountPerLevel(currentLevel) - 1);
		}

		protected virtual void OnDemolishCompleted()
		{

		}

		/// <summary>
		/// Each Fire method runs the subclass hook before the public delegate, so listeners see
		/// whatever the hook has already changed.
		/// </summary>
		protected virtual void FireUpgradeStarted() {
			OnUpgradeStarted();
			if(UpgradeStartedEvent != null)
			{
				UpgradeStartedEvent();
			}
		}

		protected virtual void FireUpgradeCompleted(double upgradeCompletedTime) {
			OnUpgradeCompleted(upgradeCompletedTime);
			if(UpgradeCompletedEvent != null)
			{
				UpgradeCompletedEvent(upgradeCompletedTime);
			}
		}

		protected virtual void FireConstructionStarted()
		{
			OnConstructionStarted();
			if(ConstructionStartedEvent != null)
			{
				ConstructionStartedEvent();
			}
		}

		protected virtual void FireConstructionCompleted(double constructionCompletedTime)
		{
			OnConstructionCompleted(constructionCompletedTime);
			if(ConstructionCompletedEvent != null)
			{
				ConstructionCompletedEvent(constructionCompletedTime);
			}
		}

		protected virtual void FireDemolishStarted() {
			OnDemolishStarted();

			if(DemolishStartedEvent != null)
			{
				DemolishStartedEvent();
			}
		}
		
		protected virtual void FireDemolishCompleted()
		{
			OnDemolishCompleted();

			if(DemolishCompletedEvent != null)
			{
				DemolishCompletedEvent();
			}
		}

		//
		// actions 
		//
		protected virtual void OnUpgradeIconClicked(GameObject go) {}

		/// <summary>
		/// Skips the timed path: the state goes straight to Normal and both construction events
		/// fire with the current time as the completion time, so a later DefaultBehaviour finds
		/// Normal and does nothing.
		/// </summary>
		public void BuildImmediately()
		{
			_isBuiltImmediately = true;
			state = BuildingState.Normal;
			_tile.status = GridTile.Status.Normal;

			FireConstructionStarted();
			FireConstructionCompleted(Timing.time);
		}


		public bool IsConstructed 
		{ 
			get {
				// Demolishing counts as constructed because the building stands until the demolish
				// wait ends.
				return state == BuildingState.Normal || state == BuildingState.Demolishing; 
			}
		}

		public virtual void StartDemolishing() {

			// Only a Normal building can be demolished; one still in preview, constructing or
			// already demolishing is refused with a warning.
			if (state != BuildingState.Normal) {
				Debug.LogWarning(string.Format("{0}: Cannot demolish in state {1}", name, state));
				return;
			}
			AudioManager.Instance.PlayDemolish(this);
			Scheduler.Instance.StartRoutine(_demolishBehaviour = DemolishBehaviour());
		}

		public void FinishDemolishing()
		{
			// Does nothing when no demolish wait is running.
			if(demolishEnumerator != null)
			{			
				AudioManager.Instance.PlaySpeedup(this);
				Scheduler.Instance.StopRoutine(demolishEnumerator);
				demolishEnumerator = null;
			}
		}

		public void ImmediatelyDemolish()
		{
			// Runs the demolish start and completion back to back with no wait, destroys the tile,
			// then saves.
			state = BuildingState.Demolishing;
			FireDemolishStarted();

			demolishEnumerator = null;

			FireDemolishCompleted();
			IsometricEmpire.Current(this).builder.DestroyTile(_tile, true);
		
			serializing.Serialize();
		}

		public void FinishConstruction()
		{
			if(constructionEnumerator != null)
			{
				AudioManager.Instance.PlaySpeedup(this);
				Scheduler.Instance.StopRoutine(constructionEnumerator);
				constructionEnumerator = null;
			}
		}

		public double ConstructionTimeLeft {
			get {
				if(constructionEnumerator != null)
				{
					return Scheduler.TimeLeft(constructionEnumerator);
				}
				// Before the wait starts this reports the full construction time rather than zero.
				return Props.ConstructionTime;
			}
		}

		public double DemolishTimeLeft {
			get {
				if(demolishEnumerator != null)
				{
					return Scheduler.TimeLeft(demolishEnumerator);
				}
				return 0;
			}
		}

		/// <summary>
		/// Refused at maximum level or while already upgrading; otherwise UpgradeBehaviour is
		/// started, which sets the deadline, and the start event fires.
		/// </summary>
		public virtual bool StartUpgrade() {
			if (!CanUpgrade) {
				Debug.LogWarning(ReasonWhyCantUpgrade());
				return false;
			}
			if (isUpgrading) {
				Debug.LogWarning(string.Format("{0}: Cannot upgrade while upgrading", name));
				return false;
			}
			AudioManager.Instance.PlayUpgrade(this);

			Scheduler.Instance.StartRoutine(_upgradeBehaviour = UpgradeBehaviour());

			FireUpgradeStarted();

			return true;
		}

		public virtual void FinishUpgrade() {
			if (upgradeEnumerator != null) {
				AudioManager.Instance.PlaySpeedup(this);
				// The deadline is moved to now before the wait is stopped, so the upgradedTime
				// that UpgradeBehaviour passes to FireUpgradeCompleted is the actual finish time.
				upgradedTime = Timing.time;
				Scheduler.Instance.StopRoutine(upgradeEnumerator);
				upgradeEnumerator = null;
			}
		}

		public virtual string ReasonWhyCantUpgrade() {
			// Returns null whenever an upgrade is possible, so callers can treat null as no
			// reason.
			if (CanUpgrade) {
				return null;
			}

			return Localization.Get("object_upgraded_to_maximum_level");
		}

		public void CheatToLevel(int newLevel) {
		}

		public virtual void UpdateLevelIcon(int level) {
			// Shows upgradeLevelIcons[level] at the top of the tile; global hiding,
			// ShouldHideLevelIcon or a level outside the icon array remove it, and a building with
			// MaximumLevel 0 is left unchanged.
			GridTileIcon icon = GridTileIcon.Instance(this);

			//No Icon if we are set to hide it or unlocked
			if (levelIconsHidden || ShouldHideLevelIcon) {
				icon.RemoveIcon(LevelIconKey);
			} else if (Props.MaximumLevel > 0) {
				IsometricEmpire empire = IsometricEmpire.Current(this);

				if (level < 0 || level >= empire.upgradeLevelIcons.Length) {
					Debug.LogWarning(string.Format("{0}: level is out of bounds {1}", name, level));
					icon.RemoveIcon(LevelIconKey);
					return;
				}

				// Removed first so the icon is set afresh for the new level.
				icon.RemoveIcon(LevelIconKey);

				icon.SetIcon(LevelIconKey, empire.upgradeLevelIcons[level], LevelIconPriority, GridTileIcon.IconPositioning.Top);
			}
		}
		protected virtual void FireLevelChangedEvent(int level) {
			if (LevelChangedEvent != null) {
				LevelChangedEvent(this, level);
			}
		}

		protected virtual bool ShouldHideLevelIcon {
			// Hidden at maximum level unless an upgrade is still running, when locked, or when the
			// building has no Collider2D.
			get { return ((!CanUpgrade && !IsUpgrading) || !IsUnlocked || GetComponent<Collider2D>() == null);}
		}

		//
		// state machine
		//
		void StopDemolishEnumerator()
		{
			// Each Stop helper clears its field only after the scheduler has stopped the routine.
			if(demolishEnumerator != null)
			{
				Scheduler scheduler = Scheduler.InstanceIfAvailable;
				// may not be available when closing the app
				if(scheduler != null)
				{
					scheduler.StopRoutine(demolishEnumerator);
					demolishEnumerator = null;
				}
			}
		}
		
		void StopConstructionEnumerator()
		{
			if(constructionEnumerator != null)
			{
				Scheduler scheduler = Scheduler.InstanceIfAvailable;
				// may not be available when closing the app
				if(scheduler != null)
				{
					scheduler.StopRoutine(constructionEnumerator);
					constructionEnumerator = null;
				}
			}			
		}

		void StopConstructionBehaviour()
		{
			if(_constructionBehaviour != null)
			{
				Scheduler scheduler = Scheduler.InstanceIfAvailable;
				// may not be available when closing the app
				if(scheduler != null)
				{
					scheduler.StopRoutine(_constructionBehaviour);
					_constructionBehaviour = null;
				}
			}
		}
		
		void StopDemolishBehaviour()
		{
			if(_demolishBehaviour != null)
			{
				Scheduler scheduler = Scheduler.InstanceIfAvailable;
				// may not be available when closing the app
				if(scheduler != null)
				{
					scheduler.StopRoutine(_demolishBehaviour);
					_demolishBehaviour = null;
				}
			}
		}

		void StopDefaultBehaviour()
		{
			if(_defaultBehaviour != null)
			{
				Scheduler scheduler = Scheduler.InstanceIfAvailable;
				// may not be available when closing the app
				if(scheduler != null)
				{
					scheduler.StopRoutine(_defaultBehaviour);
					_defaultBehaviour = null;
				}
			}
			
		}
		
		void StopUpgradeBehaviour()
		{
			if(_upgradeBehaviour != null)
			{
				Scheduler scheduler = Scheduler.InstanceIfAvailable;
				// may not be available when closing the app
				if(scheduler != null)
				{
					scheduler.StopRoutine(_upgradeBehaviour);
					_upgradeBehaviour = null;
				}
			}
		}

		void StopUpgradeEnumerator() {
			if (upgradeEnumerator != null) {
				Scheduler scheduler = Scheduler.InstanceIfAvailable;
				// may not be available when closing the app
				if (scheduler != null) {
					scheduler.StopRoutine(upgradeEnumerator);
					upgradeEnumerator = null;
				}
			}	
		}

		void SetBuildingCounters() {
			// Moves one building from the previous level's count to the new one: upgrading to
			// level 2 lowers the level-1 count by one and raises the level-2 count by one.
			int newLevel = currentLevel;

			SetCountPerLevel(newLevel - 1, CountPerLevel(newLevel - 1) - 1);
			SetCountPerLevel(newLevel, CountPerLevel(newLevel) + 1);
			MaxReachedLevel = Mathf.Max(MaxReachedLevel, newLevel);
		}

		IEnumerator WaitForConstruction()
		{
			// A missing deadline, or one further away than a full construction from now, becomes
			// now plus ConstructionTime; with ConstructionTime 60 at time 100, a saved 500 becomes
			// 160 while a saved 130 is kept.
			if(constructedTime < 0 || constructedTime > Timing.time + Props.ConstructionTime)
			{
				yield return constructedTime = Timing.time + Props.ConstructionTime;
			}
			else
			{
				yield return constructedTime;
			}
		}

		IEnumerator ConstructionBehaviour() {
			// With zero construction time no scaffold is shown and the routine ends at once.
			if(Props.ConstructionTime > 0)
			{
				SetConstructionSprite();
				
				// Kept in a field so ConstructionTimeLeft, FinishConstruction and OnSerialize can
				// reach the running wait.
				yield return constructionEnumerator = WaitForConstruction();

				constructionEnumerator=null;

				SetOriginalSprite();
			}
		}

		IEnumerator DefaultBehaviour() {

			// Preview records the new state, fires the start event and saves before falling into
			// Constructing, so a reload during construction resumes in the Constructing case.
			switch(state)
			{
			case BuildingState.Preview: 
			{
				state = BuildingState.Constructing;
				FireConstructionStarted();
				serializing.Serialize();
			}
				goto case BuildingState.Constructing;		// Don't add stuff here...
			case BuildingState.Constructing:
			{
				yield return _constructionBehaviour = ConstructionBehaviour();
				_constructionBehaviour = null;
				state = BuildingState.Normal;
				// Passes constructedTime, which stays -1 when construction takes no time and no
				// deadline was loaded.
				FireConstructionCompleted(constructedTime);
				serializing.Serialize();
				break;
			}
			case BuildingState.Normal:
				break;
		
			default: 
				Debug.LogWarning(string.Format("Building is in weird state {0}.", state));
				break;
			}

			_defaultBehaviour = null;
		}

		protected virtual void AddBuildingClickHandler()
		{
			Clickable.Instance(this).OnClickEvent += ClickHandler;
		}

		protected virtual void RemoveBuildingClickHandler()
		{
			// Looks up the existing Clickable and does nothing when there is none.
			Clickable clickable = GetComponent<Clickable>();
			if (clickable != null) {
				clickable.OnClickEvent -= ClickHandler;
			}
		}

		IEnumerator WaitForDemolish()
		{
			// Same clamp as WaitForConstruction, using DemolishTime.
			if(demolishedTime < 0 || demolishedTime > Timing.time + Props.DemolishTime)
			{
				yield return Timing.time + Props.DemolishTime;
			}
			else
			{
				yield return demolishedTime;
			}
			
		}

		/// <summary>
		/// The state and the start event are saved before the wait, so a reload during demolition
		/// resumes it through OnDeserialized without starting it again.
		/// </summary>
		IEnumerator DemolishBehaviour() {
			if (state != BuildingState.Demolishing) {
				state = BuildingState.Demolishing;
				FireDemolishStarted();
				serializing.Serialize();
			}

			GridTileIcon bubble = GridTileIcon.Instance(this);
			bubble.SetIcon(DemolishIconKey, DemolishIconPrefab, DemolishIconPriority, GridTileIcon.IconPositioning.Top);
			
			// Kept in a field so DemolishTimeLeft, FinishDemolishing and OnSerialize can reach the
			// running wait.
			yield return demolishEnumerator = WaitForDemolish();

			demolishEnumerator = null;
			bubble.RemoveIcon(DemolishIconKey);
			
			// Completion fires before the tile is destroyed, after the demolish icon is removed.
			FireDemolishCompleted();
			IsometricEmpire.Current(this).builder.DestroyTile(_tile, true);

			_demolishBehaviour = null;
		}

		//
		// contruction sprite
		//
		protected virtual void SetConstructionSprite() {
			// Places the scaffold prefab as a child and routes its clicks to ClickHandler, then
			// hides the tile's own renderer and collider; the scaffold is hidden too when the tile
			// is hidden.
			if(ConstructionPrefab == null)
			{
				Debug.LogWarning(string.Format("Building {0} has constructionPrefab null", name));
				return;
			}
			_constructionGameObject = Instantiate(ConstructionPrefab);
			_constructionGameObjectRenderer = _constructionGameObject.GetComponent<Renderer>();
			_constructionGameObjectCollider2D = _constructionGameObject.GetComponent<Collider2D>();

			gameObject.AttachChildTransform(_constructionGameObject, SpriteAlignment.Custom);

			Clickable.Instance(_constructionGameObject).OnClickEvent += ClickHandler;

			if(Tile.hidden)
			{
				if(_constructionGameObjectRenderer != null)
				{
					_constructionGameObjectRenderer.enabled = false;
				}

				if(_constructionGameObjectCollider2D != null)
				{
					_constructionGameObjectCollider2D.enabled = false;
				}
			}

			if(Tile.Renderer != null)
			{
				Tile.Renderer.enabled = false;
			}
			
			if(Tile.Collider2D != null)
			{
				Tile.Collider2D.enabled = false;
			}
		}

		// set the renderer to the original one before destroying the construction sprite
		// to avoid flickering
		protected virtual void SetOriginalSprite()
		{
			if(_constructionGameObject != null)
			{
				// The tile's own renderer and collider come back only when the tile is visible; a
				// hidden tile keeps them off.
				if(!Tile.hidden)
				{
					if(Tile.Renderer != null)
					{
						Tile.Renderer.enabled = true;
					}
					
					if(Tile.Collider2D != null)
					{
						Tile.Collider2D.enabled = true;
					}
				}
				
				Clickable.Instance(_constructionGameObject).OnClickEvent -= ClickHandler;
				// Detached before Destroy, which in Unity takes effect later in the frame, so the
				// scaffold stops being a child of the building at once.
				_constructionGameObject.transform.parent = null;
				Destroy(_constructionGameObject);
				_constructionGameObject = null;
				_constructionGameObjectRenderer = null;
				_constructionGameObjectCollider2D = null;
			}
		}

		IEnumerator WaitForUpgrade() {
			// Same clamp as for construction: with UpgradeTime 30 at time 100, a missing or -1
			// deadline becomes 130, and that value is stored back into upgradedTime.
			if (upgradedTime < 0 || upgradedTime > Timing.time + UpgradeTime) {
				Debug.LogWarning("upgradedTime shouldn't be less then 0");
				yield return upgradedTime = Timing.time + UpgradeTime;
			} else {
				yield return upgradedTime;
			}
		}

		IEnumerator UpgradeBehaviour() {
			// Only a fresh upgrade sets a deadline and saves; a resumed one keeps the upgradedTime
			// loaded from the save.
			if (!isUpgrading) {
				isUpgrading = true;
				upgradedTime = Timing.time + UpgradeTime;
				serializing.Serialize();
			}

			GridTileIcon icon = GridTileIcon.Instance(this);
			icon.SetIcon(UpgradeIconKey, UpgradeIconPrefab,
				UpgradeIconPriority, OnUpgradeIconClicked, GridTileIcon.IconPositioning.TopLeft);

			UpdateLevelIcon(currentLevel);

			yield return upgradeEnumerator = WaitForUpgrade();

			upgradeEnumerator = null;

			icon.RemoveIcon(UpgradeIconKey);

			upgradeEnumerator = null;

			// The level, flag, icon and counters change before the completion event and the save,
			// so both see the new level; LevelChangedEvent fires after the save.
			currentLevel++;
			isUpgrading = false;

			UpdateLevelIcon(currentLevel);

			SetBuildingCounters();

			FireUpgradeCompleted(upgradedTime);
			serializing.Serialize();

			FireLevelChangedEvent(currentLevel);

			_upgradeBehaviour = null;
		}

		// the count key using this buildings name
		internal string CountKey() {
			return CountKey(name);
		}

		// count per level key using this buildings name
		internal string CountPerLevelKey(int level) {
			return CountPerLevelKey(name, level);
		}

		// max reached level key using this buildings name
		internal string MaxReachedLevelKey() {
			return MaxReachedLevelKey(name);
		}

		/// <summary>
		/// Keys are built from the GameObject name, so all buildings with the same name share
		/// counters: the name House gives House.built, House.level.2 and House.maxlevel.
		/// </summary>
		public static string CountKey(string name) {
			return name + ".built";
		}

		public static string CountPerLevelKey(string name, int level) {
			return string.Format("{0}.level.{1}", name, level);
		}

		public static string MaxReachedLevelKey(string name) {
			return name + ".maxlevel";
		}
	}
}
