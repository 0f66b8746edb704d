using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Shows a highlight graphic while selected
public class SelectableEx : Selectable
{
	public GameObject HighlightGameObject; // the GameObject that will be activated while this UI element is selected in order to highlight it
    public AudioClip HighlightClip;        // this sound is played when this UI element is deselected
    
	// Used to check if the application was quit (HighlightClip won't be played when quitting)
	private bool m_isQuitting = false;
	
	protected override void Awake () 
	{
		base.Awake();
		// The HighlightGameObject will be disabled on awake
		if(Application.isPlaying && HighlightGameObject)
			HighlightGameObject.SetActive(false);
	}
    
	void OnApplicationQuit()
	{
		m_isQuitting = true;
	}
	
	public override void OnPointerEnter (PointerEventData eventData)
	{
		base.OnPointerEnter (eventData);
        // make the current menu item active
        EventSystem.current.SetSelectedGameObject(gameObject);
    }
	
	public override void OnSelect (BaseEventData eventData)
	{
		base.OnSelect (eventData);
		
		// The highlight GameObject is activated to show the effect
		if(HighlightGameObject)
			HighlightGameObject.SetActive(true);
	}
	
	public override void OnDeselect (BaseEventData eventData)
	{
		base.OnDeselect (eventData);
		
		// The highlight GameObject is deactivated again to remove the effect
		if(HighlightGameObject)
			HighlightGameObject.SetActive(false);
		
        // Play highlight sound
		if(HighlightClip && !m_isQuitting && !Application.isLoadingLevel)
		{
			// Time scale is 1 only for this call and is restored after, so a pause set elsewhere
			// is left as it was.
			float oldTimeScale = Time.timeScale;
			Time.timeScale = 1;
			AudioSource.PlayClipAtPoint(HighlightClip, transform.position);
			Time.timeScale = oldTimeScale;
		}
	}
}
