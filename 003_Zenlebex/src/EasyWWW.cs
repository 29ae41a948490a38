/*
 * Sends HTTP GET and POST requests to one host set through SetDefaultIP, runs each request as a
 * coroutine on this singleton and reports the result through a callback. Get and Post throw until
 * a non-empty host has been set. The callback receives true with the response text, or false with
 * the error text.
 */
using Zenlebex.Framework;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class EasyWWW : Singleton<EasyWWW>
{
	bool _beSetDefaultIP = false;
	string _defaultIP = "";
	
	// Use this for initialization
	public void Awake()
	{
		_beSetDefaultIP = false;
		_defaultIP = "";
	}

	public void Start()
	{
	
	}

	// Update is called once per frame
	public void Update()
	{
	
	}

	void AssertSetDefaultIP()
	{
		if(!_beSetDefaultIP)
		{
			throw new Exception("[EasyWWW] must set default ip first!");
		}
	}
	/*default dns*/
	public void SetDefaultIP(string defaultIP)
	{
		// An empty string is ignored and the previous state is kept, so Get and Post still throw
		// if no host was set before.
		if(defaultIP.Length > 0)
		{
			_defaultIP = defaultIP;
			_beSetDefaultIP = true;
		}
	}
	/*POST messages*/
	public void Post(string url, Dictionary<string, string> post, Action<bool, string> callback)
	{
		AssertSetDefaultIP();
		
		// A null dictionary sends nothing, and the callback is never called.
		if(post != null)
		{
			StartCoroutine(_Post("http://" + _defaultIP + '/' + url, post, callback));
		}
	}
	/*GET messages*/
	public void Get(string url, Action<bool, string> callback)
	{
		AssertSetDefaultIP();
		
		StartCoroutine(_Get("http://" + _defaultIP + '/' + url, callback));
	}
	/*helpper*/
	IEnumerator _Post(string url, Dictionary<string, string> post, Action<bool, string> callback)
	{
		WWWForm form = new WWWForm();
		// add form fields
		foreach (KeyValuePair<string, string> post_arg in post)
		{
			form.AddField(post_arg.Key, post_arg.Value);
		}
		
		// send request for file
		WWW www = new WWW(url, form);
		// The coroutine resumes here only after the request has finished, whether it succeeded or
		// failed.
		yield return www;
		
		// check for errors
		bool ok = true;
		if(www.error != null)
		{
			Debug.Log("error is :" + www.error);
			ok = false;
		}
		/*CALLBACK*/
		if(callback != null)
		{
			callback(ok, ok ? www.text : www.error);
		}
		
	}
	
	IEnumerator _Get(string url, Action<bool, string> callback)
	{
		WWW www = new WWW(url);
		yield return www;
		
		// check for errors
		bool ok = true;
		if(www.error != null)
		{
			Debug.LogWarning("web page failed :" + www.error);
			ok = false;
		}
		/*CALLBACK*/
		if(callback != null)
		{
			callback(ok, ok ? www.text : www.error);
		}
	}
}
