/*
 * Shows scene-loading progress. Start takes the count label's prefix, zeroes both bars, rescales
 * the root and asks LoadingManager for a loading texture. Each Update polls SceneManager for the
 * progress of bundle index iNowCount and for the bundle count. It hides the bar, percentage and
 * count while the count is zero, and it advances the index when progress is exactly 1.
 */
using UnityEngine;
using Zenlebex.Framework;
using System.Collections;

public class LoadingHandle : MonoBehaviour {
	public UITexture Loading; 
	public UISlider ProgressBar;
	public UISlider ProgressBarShadow;
	public UILabel Percentage;
	public UILabel LoadingState;
	public UILabel LoadingCount;
	/// <summary>
	/// Text before the first "(" in the label, for example "Assets (2/9)" gives IndexOf 7 and
	/// "Assets "; text without "(" is kept whole.
	/// </summary>
	private string CountText = string.Empty;
	private int iNowCount = 0;
	private int iTotalCount = 0;
	
	void Start(){
		if (LoadingCount != null){
			int i = LoadingCount.text.Length;
			if(LoadingCount.text.Contains("(")){
				i = LoadingCount.text.IndexOf('(');
			}
			CountText = LoadingCount.text.Substring(0, i);
			iNowCount = 0;
		}

        if (ProgressBar != null) {
            ProgressBar.value = 0;
		}
		if (ProgressBarShadow != null) {
			ProgressBarShadow.value = 0;
		}		
		adjustUIScale();
		
        // Sets texture 0 when the manager is not yet initialised, then requests one.
        if(!LoadingManager.IsInit){
            LoadingManager.SetLoadingTexture(0);
        }    
        Loading.mainTexture = LoadingManager.GetNewLoadingTexture();
	}
	
	void Update(){
		
		float p = 0;
		p = SceneManager.ProgressOfLoading(this.iNowCount);
		this.iTotalCount = SceneManager.BundleCount;
		
		//Hiden bar
		if(ProgressBar != null){
			// Compares first so SetActive runs only on a change; the bar's parent is toggled, not
			// the bar.
			if(ProgressBar.transform.parent.gameObject.activeSelf != this.iTotalCount>0){
				ProgressBar.transform.parent.gameObject.SetActive(this.iTotalCount>0);
			}
		}
		//Hiden percentage
		if (Percentage != null) {
			if(Percentage.gameObject.activeSelf != this.iTotalCount>0){
				Percentage.gameObject.SetActive(this.iTotalCount>0);
			}
		}
		//Hiden count
		if(LoadingCount != null){
			if(LoadingCount.gameObject.activeSelf != this.iTotalCount>0){
				LoadingCount.gameObject.SetActive(this.iTotalCount>0);
			}
		}
		//Set bar data
		if(p == 1f){
			this.iNowCount = Mathf.Min(this.iNowCount+1, this.iTotalCount);
		}
		//Refresh bar
		if (ProgressBar != null && this.iTotalCount > 0) {
	        ProgressBar.value = p;
		}		
		//Refresh bar shadow
		if (ProgressBarShadow != null && this.iTotalCount > 0) {
	        ProgressBarShadow.value = p;
		}
		//Refresh percentage
		if (Percentage != null && this.iTotalCount > 0) {
			// The cast truncates, so 0.996 shows as 99%.
			Percentage.text = string.Format("{0}%", (int)(p * 100));
		}
		//Refresh loading state
		if (LoadingState != null){
			// The two messages are localized by id; 117 is shown only while loading with at least
			// one bundle.
			if(SceneManager.State == SceneControllerState.Loading && this.iTotalCount > 0){
				LoadingState.text = UIUtil.GetUILocalizeMsg(117);
			}else{
				LoadingState.text = UIUtil.GetUILocalizeMsg(118);
			}
		}
		//Refresh loading count
		if (LoadingCount != null && this.iTotalCount > 0) {
			LoadingCount.text = string.Format("{0} ({1}/{2})", CountText, this.iNowCount, this.iTotalCount);
		}
	}
	
	void adjustUIScale()
	{
	   // With no UIRoot, 1920x1080 gives 1920/1280 = 1.5 and 1080/720 = 1.5. 2560x1080 gives 2.0
	   // and 1.5, and the smaller 1.5 is used.
	   float screen_SeRate = (float)Screen.width / (float)Screen.height;	
	   UIRoot  rootUI = transform.root.GetComponent<UIRoot>();		
	   float fHeiRate  = (float)Screen.width /((rootUI != null) ? rootUI.maximumHeight : 1280f);
	   float fWidRate  = (float)Screen.height / ((rootUI != null) ? rootUI.minimumHeight : 720f);
	   float fMinRate;
	   float fMaxRate  ;
	   if(fHeiRate > fWidRate )
	   {
	      fMinRate = fWidRate;
		  fMaxRate = fHeiRate;
	   }
	   else
	   {
	     fMinRate = fHeiRate;
		 fMaxRate = fWidRate;	   
	   }
		
	    // The root transform is scaled whether or not it carries a UIRoot.
	    transform.root.localScale = new Vector3(fMinRate , fMinRate , fMinRate );
		
	}

    /// <summary>
    /// Yields one frame at a time until LoadingManager.IsDelayEnough, then ends.
    /// </summary>
    IEnumerator DelayPlay()
    {
        while (!LoadingManager.IsDelayEnough)
        {
            yield return null;
        }
    }
}
