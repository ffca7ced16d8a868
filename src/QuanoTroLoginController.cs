/*
 * Runs a login popup: the text-field callbacks copy the player name and password into fields, and
 * UpdateView enables the login button only when the service accepts both values and is not busy.
 * While the service is busy it shows a native spinner instead. Opening the popup fetches the
 * service singleton, subscribes to its login success and failure events, fills the info text and
 * prefills a stored player name. Closing or destroying the popup removes the same two handlers. A
 * login request is sent to the service, and the popup then waits for one of those events.
 */
using Engine;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

public class QuanoTroLoginController : PopupController
{
	private RWQuanotroServices _quanotro;

    private string _password = string.Empty;
	private string _playername = string.Empty;

    /// <summary>
    /// Records whether this controller itself showed the native spinner, so each Hide call here
    /// matches an earlier Show from this controller.
    /// </summary>
    private bool _spinnerIsVisable;

    #region Accessors

    QuanoTroLoginView LoginView
    {
		get { return (QuanoTroLoginView)popupView; }
	}

    #endregion
    #region Events

    public void OnLoginButton()
    {
        if (InputIsValid()) 
        {
			_quanotro.LoginQuanoTroPlayer(_playername, _password);
            // Refreshes right after the request, so if the service now reports busy, the spinner
            // appears and the button is disabled against a second submit.
            UpdateView();
        }
    }

    public void OnRegisterButton()
    {
        // Closes this popup before creating the register popup, so the two forms are not open
        // together.
        Close();
        Popup quanoTroPopup = IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance.CreatePopup<QuanoTroRegisterView>();
        IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance.ShowPopup(quanoTroPopup);
    }

	public void OnPasswordFieldUpdate()
	{
		_password = UIInput.current.value;
        UpdateView();
	}

	public void OnPlayerNameFieldUpdate()
	{
		_playername = UIInput.current.value;
        UpdateView();
	}

    protected override void OnPopupOpening(Popup p)
    {
		_quanotro = SingletonMonobehaviour<RWQuanotroServices>.Instance;
        if (_quanotro != null)
		{
            _quanotro.LoginFailedEvent += OnLoginFailed;
            _quanotro.LoggedInEvent += OnLoggedIn;
		}
            
		LoginView.infoText.text = string.Format("{0}. {1}", Localization.Get("quanotro.login.title"), Localization.Get("quanotro.features"));

		// _quanotro is dereferenced here without the null check used above, so this popup needs
		// the service to exist.
		if(!string.IsNullOrEmpty(_quanotro.PlayerName))
			LoginView.usernameInput.value = _quanotro.PlayerName;

        UpdateView();
    }

    protected override void OnPopupClosing(Popup p)
    {
		base.OnPopupClosing(p);

		// The spinner is hidden on close because, once the handlers below are removed, no result
		// event will reach this popup to hide it.
		HideControllerSpinner();
		LoginView.EnableLoginButton(false);
        if (_quanotro != null)
        {
			_quanotro.LoginFailedEvent -= OnLoginFailed;
			_quanotro.LoggedInEvent -= OnLoggedIn;
		}
    }

	void OnDestroy()
	{
		if (_quanotro != null)
        {
			_quanotro.LoginFailedEvent -= OnLoginFailed;
			_quanotro.LoggedInEvent -= OnLoggedIn;
		}
	}
    
	public void UpdateView()
    {
        if(_quanotro.IsBusy)			// we are visually disabled when we are busy
        {
            ShowControllerSpinner();
            LoginView.EnableLoginButton(false);
        }
        else
        {
            HideControllerSpinner();

            if (InputIsValid())
            {
                LoginView.EnableLoginButton(true);
            }
            else
            {
                LoginView.EnableLoginButton(false);
            }
        }
    }

    private void HideControllerSpinner()
    {
        if (_spinnerIsVisable)
        {
            Singleton<MultiplatformManager>.Instance.NativeBindings.HideSpinner();
            _spinnerIsVisable = false;
        }
    }

    private void ShowControllerSpinner()
    {
        if (!_spinnerIsVisable)
        {
            Singleton<MultiplatformManager>.Instance.NativeBindings.ShowSpinner();
            _spinnerIsVisable = true;
        }
    }

    private void OnLoginFailed(IXBERO.Cloud.PlayernameErrors errorcode)
    {
		GenericPopup.Notification(_quanotro.LocalizeServerErrorCode(errorcode)).Show();
        Debug.LogWarning(errorcode.ToString());

		// GeneralError and None close the popup; any other code keeps it open and re-evaluates the
		// button so the user can retry.
		if(errorcode == IXBERO.Cloud.PlayernameErrors.GeneralError || errorcode == IXBERO.Cloud.PlayernameErrors.None)
			Close();
		else
	        UpdateView();
    }

    private void OnLoggedIn()
    {
		// The greeting uses the locally typed name, not a name read back from the service.
		GenericPopup.Notification(string.Format(Localization.Get("sspmenu.welcome_back"), this._playername)).Show();
        Close();
    }
    
	private bool InputIsValid()
	{
		return 
            _quanotro.IsValidPlayername(_playername) &&
            _quanotro.IsValidPassword(_password);
	}
    #endregion
}
