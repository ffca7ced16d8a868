/*
 * Runs an account-creation popup that works like the login form with one extra gate. The create
 * button enables only when the service accepts the player name and password, the terms are
 * accepted, and the service is not busy. Player-name input is cleaned before it is stored:
 * symbols, control and unassigned characters, text that cannot be encoded as UTF-8, and curly
 * braces are all removed. Opening subscribes to the service's registered and register-failed
 * events, and closing or destroying unsubscribes them. Success closes the popup; a failure shows a
 * localized notice.
 */
using System.Text;
using Engine;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

public class QuanoTroRegisterController : PopupController
{
    #region Variables

	private RWQuanotroServices _quanotro;
    
    private string _password = string.Empty;
	private string _playername = string.Empty;

    private bool _spinnerIsVisable = false;


    /// <summary>
    /// Set only by AcceptTOS and never cleared in this class, so once the tick is shown the terms
    /// stay accepted for this controller's lifetime.
    /// </summary>
    bool _acceptedTOS;

    #endregion

    #region Accessors

    QuanoTroRegisterView RegisterView
    {
        get { return (QuanoTroRegisterView)popupView; }
    }
    #endregion
    #region Events
    
    public void OnRegisterButton()
    {
        // Checks name and password only; the terms requirement is applied through the button state
        // that UpdateView sets.
        if (_quanotro.IsValidPlayername(_playername) &&
            _quanotro.IsValidPassword(_password))
        {
            _quanotro.CreateQuanoTroPlayer(_playername, _password);
            UpdateView();
        }
    }

    public void OnPasswordFieldUpdate()
    {
        _password = UIInput.current.value;
        UpdateView();
    }

    public void OnPlayerNameFieldUpdate()
    {
        string playername = UIInput.current.value;
        // Cleaning runs on every edit, so the stored name can differ from what the field shows;
        // for example, typing "a{b}" stores "ab".
        playername = RemoveControlAndNonUtf8Chars(playername);
        playername = RemoveSpritLabelControlChars(playername);

        _playername = playername;
        UpdateView();
    }

    public void AcceptTOS()
    {
        RegisterView.tick.gameObject.SetActive(true);
        _acceptedTOS = true;
        UpdateView();
    }
    #endregion
    #region Methods

    protected override void OnPopupOpening(Popup p)
    {
        _quanotro = SingletonMonobehaviour<RWQuanotroServices>.Instance;
        if (_quanotro != null)
		{
			_quanotro.RegisteredEvent += OnRegistered;
			_quanotro.RegisterFailedEvent += OnRegisterFailed;
		}

        // UpdateView reads _quanotro.IsBusy, so this step relies on the service having been found
        // above.
        UpdateView();

        RegisterView.infoText.text = string.Format("{0}. {1}", Localization.Get("quanotro.register.title"), Localization.Get("quanotro.features"));  
    }

    protected override void OnPopupClosing(Popup p)
    {
		base.OnPopupClosing (p);

        HideControllerSpinner();
        RegisterView.EnableCreateButton(false);
        if (_quanotro != null)
        {
			_quanotro.RegisteredEvent -= OnRegistered;
			_quanotro.RegisterFailedEvent -= OnRegisterFailed;
    	}
	}

	void OnDestroy()
	{
		if (_quanotro != null)
        {
			_quanotro.RegisteredEvent -= OnRegistered;
			_quanotro.RegisterFailedEvent -= OnRegisterFailed;
		}
	}
    
    private void UpdateView()
    {
        if(_quanotro.IsBusy)			// we are visually disabled when we are busy
        {
            ShowControllerSpinner();
            RegisterView.EnableCreateButton(false);
        }
        else
        {
            HideControllerSpinner();

            if (InputIsValid())
            {
                RegisterView.EnableCreateButton(true);
            }
            else
            {
                RegisterView.EnableCreateButton(false);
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

    private bool InputIsValid()
	{
		return 
            _quanotro.IsValidPlayername(_playername) &&
            _quanotro.IsValidPassword(_password)
            && _acceptedTOS;
	}

    private string RemoveControlAndNonUtf8Chars(string name)
	{
		StringBuilder sb = new StringBuilder(name);

		int i = 0;
		// The index moves on only when nothing is removed, because Remove shifts the next
		// character into position i; for "a\tb" the tab at i=1 is dropped and then b is tested at
		// i=1.
		while(i < sb.Length)
        {
			char c = sb[i];
			if(System.Char.IsSymbol(c) || 
               System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) == System.Globalization.UnicodeCategory.Control ||
               System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) == System.Globalization.UnicodeCategory.OtherNotAssigned)
				sb.Remove(i, 1);
			else
				i++;
		}
		
		name = sb.ToString();
		
		// see https://bitbucket.org/Unity-Technologies/ui/issue/193/uiinput-is-happily-passing-control
		// also IndexOutOfRange error in unity's implementation of UTF8
		System.Text.Encoding utf8 = System.Text.Encoding.GetEncoding("UTF-8",
		                                                             new System.Text.EncoderReplacementFallback(string.Empty),
		                                                             new System.Text.DecoderExceptionFallback());
		byte[] bytes = utf8.GetBytes(name);
		name = utf8.GetString(bytes, 0, bytes.Length);

		return name;
	}

	private string RemoveSpritLabelControlChars(string name)
    {
        // Every brace is removed wherever it appears; for example, "{x}y" becomes "xy".
        return name.Replace("{", string.Empty).Replace("}", string.Empty);
    }

    private void OnRegistered()
    {
        Close();
    }

    private void OnRegisterFailed(IXBERO.Cloud.PlayernameErrors errorcode)
    {
		GenericPopup.Notification(_quanotro.LocalizeServerErrorCode(errorcode)).Show();
        Debug.LogWarning(errorcode);
        
		// Any other code refreshes the view so the user can edit the fields and submit again.
		if(errorcode == IXBERO.Cloud.PlayernameErrors.GeneralError || errorcode == IXBERO.Cloud.PlayernameErrors.None)
			Close();
		else
	    	UpdateView();
    }

    #endregion
}
