/*
 * Shows an equipped item and a store item side by side. Init spawns two cards from _cardPrefab
 * under their pivots and keeps the data. The next Update then shows the window's renderers and
 * fills both cards. Awake hides the window and hooks the close button, whose tap raises
 * EventCloseCompare.
 */
using UnityEngine;

public class ItemCompareController : MonoBehaviour {
	
	
	public Transform _equippedCardPivot;
	public Transform _storeCardPivot;
	public GameObject _cardPrefab;
	public System.Action EventCloseCompare;
	
	private ItemData _equippedItem;
	private StoreData _storeItem;
	private PlayerProfile _playerProfile;
	
	private ItemCardController _equippedCard;
	
	public ItemCardController StoreCard {
		get{return _storeCard;}
		set{_storeCard = value;}
	}
	
	private ItemCardController _storeCard;
	public GameObject _window;
	public UIButton _btnClose;
	
	// Use this for initialization
	public void Awake () {
		if(_btnClose != null)
		{
			_btnClose.AddInputDelegate( OnClose );
		}
		
		if(_window != null)
		{
			SetWindowVisible(false);	
		}
			
	}
	
	public void Init(ItemData equippedItem, StoreData storeItem, PlayerProfile playerProfile)
	{
		FlurryManager.Instance.StoreItemCompare(equippedItem, storeItem);
		
		GameObject obj1 = Instantiate(_cardPrefab) as GameObject;
		obj1.transform.parent = _equippedCardPivot;
		_equippedCard = obj1.GetComponent<ItemCardController>();
		Utils.ResetXform(_equippedCard.transform);
		
		
		GameObject obj2 = Instantiate(_cardPrefab) as GameObject;
		obj2.transform.parent = _storeCardPivot;
		_storeCard = obj2.GetComponent<ItemCardController>();
		Utils.ResetXform(_storeCard.transform);		
	
		_equippedItem = equippedItem;
		_storeItem = storeItem;
		
		_playerProfile = playerProfile;
		
		// Filling is deferred to the next Update, which clears this flag, so the cards are filled
		// once per Init call.
		_fill = true;
	}
	
	public void OnClose(ref POINTER_INFO inf)
	{
		// Only taps close the compare view; other pointer events from the button are ignored, and
		// nothing is raised if no listener is attached.
		if(inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if(EventCloseCompare != null)
				EventCloseCompare();
		}
		
		
	}
	
	private bool _fill = false;
	public void SetWindowVisible(bool visible)
	{
		// Only the renderers are toggled, including those on inactive children, so the window's
		// objects stay active while hidden.
		foreach(Renderer ren in _window.GetComponentsInChildren<Renderer>( true ))
		{
			ren.enabled = visible;
		}
	}
	
	public void Update()
	{
		if(_fill)
		{
			_fill = false;
			if(_window != null)
			{
				SetWindowVisible(true);
			}
			
			_equippedCard.FillData(_equippedItem, _playerProfile);
			_equippedCard.StandaloneCard();
			
			_storeCard.FillData(_storeItem, _playerProfile, false);
			_storeCard.StandaloneCard();
		}
	}
}
