/*
 * Starts the Twitter kit on construction and keeps any session it restored. Login then either
 * reuses that session or runs an interactive login, and passes success and the session to a stored
 * callback. The two PostDialog overloads open a compose dialog for text or an image, and report
 * true when the post is sent and false otherwise.
 */
using System;
using UnityEngine;
using TwitterKit.Unity;

public class TWManager
{
	[HideInInspector]
	public string TWUserName = string.Empty;

	[HideInInspector]
	public string PostMessage = string.Empty;

	private Action<bool,TwitterSession> loginCallbackInstance; //Login Callback
	private Action<bool> postDialogHandlerInstance;
	private TwitterSession twsession;

	public TWManager()
	{
		Init();
	}

	public void Init()
	{
		//TW init
		Twitter.Init();
		// Captures a session the kit already holds, so a later Login can skip the interactive
		// step.
		twsession = Twitter.Session;
	}

	public void Login(Action<bool,TwitterSession> isLoggedIn)
	{
		{
			Debug.Log("TestTwitter :: Login");
			
			if (isLoggedIn != null) 
			{
				// A null argument keeps whatever callback an earlier call stored.
				loginCallbackInstance = isLoggedIn;
			}

			if( twsession != null ){	// 토큰이 있다(로그인 했던 유저)
				Debug.Log("TestTwitter :: session != null");

				TWUserName = Twitter.Session.userName;

				twsession = Twitter.Session;
				
				// 로그인 완료 callback
				loginCallbackInstance(true,Twitter.Session);
				return;
			}
			
			Debug.Log("TestTwitter :: session == null");
			
			// 로그인 하자
			Twitter.LogIn(LoginCompleteWithCompose, error => {
				// On failure the caller gets false with a null session, and only then is the kit
				// logged out.
				loginCallbackInstance(false,null);
				Twitter.LogOut();
				Debug.Log("TestTwitter :: " + error.message);
			});
		}
	}

	private void LoginCompleteWithCompose(TwitterSession session){
	
		// 인증(로그인) 완료 처리
		twsession = session;
		// A successful login lands here and stores the new session, which the image overload of
		// PostDialog then composes with.
		TWUserName = session.userName;

		Debug.Log("TestTwitter :: Session :: " + session.userName + " :: " + session.id);

		// 로그인 완료 callback
		loginCallbackInstance(true,session);
	}


	public void Logout(){
	}

	public bool isUserLoggin(){
		return false;
	}

	#region tw sdk
	public void PostDialog(string Messages, TwitterSession fnsession,Action<bool> completionHandler = null)
	{
		// Only the latest handler is kept, so opening a second dialog before the first finishes
		// replaces it.
		postDialogHandlerInstance = completionHandler;
		Debug.Log("TestTwitter :: Post Session :: " + fnsession.userName + " :: " + fnsession.id);
		
		Twitter.Compose(fnsession, null, Messages, null,
			(tweetId) => {
				postDialogHandlerInstance?.Invoke(true);
			},
			error => {
				postDialogHandlerInstance?.Invoke(false);
			},
			() => {
				// Cancelling the dialog also reports false, so callers cannot tell it apart from
				// an error.
				postDialogHandlerInstance?.Invoke(false);
			}
		);
	}

	public void PostDialog(string Messages, string imgPath, Action<bool> completionHandler)
	{
		postDialogHandlerInstance = completionHandler;
		
		// Composes with the session stored by Init or login rather than one passed in.
		Twitter.Compose(twsession, imgPath, Messages, null,
			(tweetId) => {
				postDialogHandlerInstance?.Invoke(true);
			},
			error => {
				postDialogHandlerInstance?.Invoke(false);
			},
			() => {
				postDialogHandlerInstance?.Invoke(false);
			}
		);
	}
	#endregion
}
