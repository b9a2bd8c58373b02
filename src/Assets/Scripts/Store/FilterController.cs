/*
 * Builds a vertical stack of filter panels from category data and animates them in and out one
 * after another. CreateFilters creates one panel per category and sets its slide-down (transition
 * 0) and slide-up (transition 2) animations. Opening chains panel transitions from first to last
 * through temporary delegates and then brings in the tags. Closing dismisses the tags and then the
 * panels from last to first. _transitionFinished blocks input while a chain runs, and
 * _isShowingFilter flips on each accepted toggle.
 */
using UnityEngine;
using System.Collections.Generic;

public class FilterController : MonoBehaviour {
	private bool _isShowingFilter = false;
	/// <summary>
	/// Index of the panel whose transition is running in the current chain.
	/// </summary>
	private int _indexTransition;
    /// <summary>
    /// False while a show or hide chain is running. It starts true from Awake.
    /// </summary>
    private bool _transitionFinished;
    private List<StoreFilterHandle> _filters = new List<StoreFilterHandle>();

	public GameObject _filterAnchor;
	public GameObject _filterPrefab;
	public PackedSprite _featureIcon;
    public GameObject _filterBg;
    public SpriteText _currentFilterName;

	public UIButton _filterBgButton;

	public System.Action<string, string> EventFilterSelected;
	public System.Action EventShowFilter;

    /// <summary>
    /// True while the list is open or still animating in either direction.
    /// </summary>
    public bool FilterActive {
        get { return (_isShowingFilter || !_transitionFinished); }
    }

    private void Awake() {
        (_filterBgButton.transform).collider.enabled = false;
        _transitionFinished = true;
    }

	public void CreateFilters(StoreCategoryData[] categoryDatas) {

		// Bring-in delays grow by deltaDelay per panel, and dismiss delays shrink by the same
		// step. Example with 3 categories: bring-in delays are 0, 0.01 and 0.02, and dismiss
		// delays are 0.02, 0.01 and 0.
		float delay = 0.0f;
		float deltaDelay = 0.01f;
		
		float posY = 0.0f;

		float posZ = 0.1f;
		// New Z index for each filter panel
		float deltaPosZ = 0.05f;

		float duration = deltaDelay;	// To proper go from one category to another

		float dismissDelay = deltaDelay * (categoryDatas.GetLength(0) - 1);
		float dismissDuration = deltaDelay;
		
		for (int i = 0; i < categoryDatas.GetLength(0); i++) {
			GameObject panelFilter = (GameObject)GameObject.Instantiate(_filterPrefab);
			StoreFilterHandle filter = panelFilter.GetComponent<StoreFilterHandle>();
			panelFilter.name = categoryDatas[i].CategoryId;
			filter.SetInfo(categoryDatas[i]);

			Utils.SetParent(panelFilter.transform, _filterAnchor.transform);

			_filters.Add(filter);

			// Capture the position of the first one
			if (i == 0) {
				posY = panelFilter.transform.localPosition.y;
				posZ += panelFilter.transform.localPosition.z;
			}

			// Each panel starts at y 0 at its own depth, and its transition moves it into place.
			panelFilter.transform.localPosition = new Vector3(0.0f, 0.0f, posZ);

			// Each panel slides from the running posY down by its button height. Example with 0
			// start and 10-high buttons: the first goes 0 → -10, and the second goes -10 → -20.
			SetBringInTransition(filter.Panel, delay, duration, posZ, posY, (float)(posY - filter.FilterButton.height));
			// The dismiss animation runs from the panel's end y back to y 0.
			SetDismissTransition(filter.Panel, dismissDelay, dismissDuration, posZ, posY, (float)(posY - filter.FilterButton.height));

			// Storing the handle in the button's Data lets OnFilterInput find the tapped category.
			filter.FilterButton.Data = filter;
            filter.FilterButton.AddInputDelegate(OnFilterInput);
			
			posY -= (float)(filter.FilterButton.height);
			
			delay = delay + deltaDelay;
			dismissDelay = dismissDelay - deltaDelay;

			// Each panel sits 0.05 deeper in z than the one before it.
			posZ = posZ + deltaPosZ;

			if (i == (categoryDatas.GetLength(0) - 1)) {
                Utils.ResetXform(_filterBgButton.transform);
			}
		}

        // Set the position of the layer that shows the other catories
        _filterBgButton.transform.position = new Vector3(_filterBgButton.transform.position.x, _filterBgButton.transform.position.y, (_filterBg.transform.position.z - 0.05f));
		_filterBgButton.AddInputDelegate(OnBgInput);
	}
	
	/// <summary>
	/// Expects the panel's transition list to have entry 0 with at least one animation parameter,
	/// and sets it to a from/to move.
	/// </summary>
	void SetBringInTransition(UIPanel panel, float delay, float duration, float posZ, float startPosY, float endPosY) {
		EZTransitionList transitions = panel.Transitions;
		transitions.list[0].animParams[0].mode = EZAnimation.ANIM_MODE.FromTo;
		transitions.list[0].animParams[0].delay = delay;
		transitions.list[0].animParams[0].duration = duration;
		transitions.list[0].animParams[0].vec = new Vector3(0.0f, startPosY, posZ);
		transitions.list[0].animParams[0].vec2 = new Vector3(0.0f, endPosY, posZ);
	}
	
	/// <summary>
	/// Uses transition entry 2, moving the panel from its end y back to y 0.
	/// </summary>
	void SetDismissTransition(UIPanel panel, float delay, float duration, float posZ, float startPosY, float endPosY) {
		EZTransitionList transitions = panel.Transitions;
		transitions.list[2].animParams[0].mode = EZAnimation.ANIM_MODE.FromTo;
		transitions.list[2].animParams[0].delay = delay;
		transitions.list[2].animParams[0].duration = duration;
		transitions.list[2].animParams[0].vec = new Vector3(0.0f, endPosY, posZ);
		transitions.list[2].animParams[0].vec2 = new Vector3(0.0f, 0.0f, posZ);
	}

	/// <summary>
	/// Toggles the list and returns the new open state. Calls made while a transition runs change
	/// nothing. Opening sets the icon frame to 1, activates the background and starts the chain.
	/// Closing goes through HideTags.
	/// </summary>
	public bool ShowFilter() {
		if (_transitionFinished) {
			if (_isShowingFilter) {
				HideTags();
			}
			else {
				if (_featureIcon) {
					_featureIcon.SetCurFrame(1);
				}
				if (_filterBg) {
					_filterBg.SetActiveRecursively(true);
				}
				StartShowTransition();
			}
			_isShowingFilter = !_isShowingFilter;
		}
		return _isShowingFilter;
	}

	/// <summary>
	/// Does the same toggle as ShowFilter, then raises EventShowFilter.
	/// </summary>
	public bool OnShowFilterPress() {
		if (_transitionFinished) {
			if (_isShowingFilter) {			
				HideTags();
			}
			else {
				if (_featureIcon) {
					_featureIcon.SetCurFrame(1);
				}
				if (_filterBg) {
					_filterBg.SetActiveRecursively(true);
				}
				StartShowTransition();
			}
			_isShowingFilter = !_isShowingFilter;
			EventShowFilter();
		}
		return _isShowingFilter;
	}
	
	/// <summary>
	/// Requires at least one filter. Each panel's completion starts the next one. The last panel
	/// also triggers OnFilterBringInDelegate, so the tags follow the panels.
	/// </summary>
	public void StartShowTransition() {
        _transitionFinished = false;
        (_filterBgButton.transform).collider.enabled = true;
		_indexTransition = 0;
		_filters[_indexTransition].Panel.AddTempTransitionDelegate(StartNextFilterTransition);
		_filters[_indexTransition].Panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        _filters[_filters.Count - 1].Panel.AddTempTransitionDelegate(OnFilterBringInDelegate);
	}

	/// <summary>
	/// Runs from the last panel to the first, and the background is deactivated right away rather
	/// than when the chain ends.
	/// </summary>
	public void StartHideTransition() {
		_indexTransition = _filters.Count - 1;
		_filters[_indexTransition].Panel.AddTempTransitionDelegate(StartNextFilterTransitionDismiss);
		_filters[_indexTransition].Panel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        if (_filterBg) {
            _filterBg.SetActiveRecursively(false);
        }
	}

    /// <summary>
    /// All tags start at once. Only the last one gets a completion delegate.
    /// </summary>
    public void ShowTags() {
        int lastTag = -1;
        for (int i = 0; i < _filters.Count; i++) {
            if (_filters[i].PanelTag != null) {
                (_filters[i].PanelTag).StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
                lastTag = i;
            }
        }
        if (lastTag >= 0) {
            (_filters[lastTag].PanelTag).AddTempTransitionDelegate(OnTagBringInDelegate);
        }
    }

    /// <summary>
    /// The panels are dismissed only after the last tag has finished leaving. With no tags, the
    /// panels start closing at once.
    /// </summary>
    public void HideTags() {
        _transitionFinished = false;
        (_filterBgButton.transform).collider.enabled = false;
        int lastTag = -1;
        for (int i = 0; i < _filters.Count; i++) {
            if (_filters[i].PanelTag != null) {
				lastTag = i;
                (_filters[i].PanelTag).StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
            }
        }
        if (lastTag >= 0) {
            (_filters[lastTag].PanelTag).AddTempTransitionDelegate(OnTagDismissDelegate);
        }
        else {
            StartHideTransition();
        }
    }
	
	/// <summary>
	/// Once the index passes the last panel, the show chain is marked finished.
	/// </summary>
	public void StartNextFilterTransition(UIPanelBase panel, EZTransition transition) {
		_indexTransition = _indexTransition + 1;
		if (_indexTransition <= (_filters.Count - 1)) {
			_filters[_indexTransition].Panel.AddTempTransitionDelegate(StartNextFilterTransition);
			_filters[_indexTransition].Panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		}
        else {
            _transitionFinished = true;
        }
	}
	
	/// <summary>
	/// Steps backward through the panels, and the hide chain is marked finished after index 0.
	/// </summary>
	public void StartNextFilterTransitionDismiss(UIPanelBase panel, EZTransition transition) {
        _indexTransition = _indexTransition - 1;
        if (_indexTransition >= 0) {
            _filters[_indexTransition].Panel.AddTempTransitionDelegate(StartNextFilterTransitionDismiss);
            _filters[_indexTransition].Panel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        }
        else {
            _transitionFinished = true;
        }
	}

    /// <summary>
    /// Puts the icon back to frame 0 and hides the background.
    /// </summary>
    public void OnFilterDismissDelegate(UIPanelBase panel, EZTransition transition) {
        if (_featureIcon) {
            _featureIcon.SetCurFrame(0);
        }
        if (_filterBg) {
            _filterBg.SetActiveRecursively(false);
        }
    }

    public void SetCurrentFilterName(string filterName) {
        _currentFilterName.Text = filterName;
    }
		
    public void OnFilterBringInDelegate(UIPanelBase panel, EZTransition transition) {
        ShowTags();
    }
	
    public void OnTagDismissDelegate(UIPanelBase panel, EZTransition transition) {
        StartHideTransition();
    }

    public void OnTagBringInDelegate(UIPanelBase panel, EZTransition transition) {
    }

    /// <summary>
    /// A tap while idle closes the list through ShowFilter. It then reports the category id and the
    /// tag panel's name, or an empty string when the filter has no tag.
    /// </summary>
    public void OnFilterInput(ref POINTER_INFO ptr) {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			if (_transitionFinished) {
	            ShowFilter();
	            StoreFilterHandle filter = ptr.targetObj.Data as StoreFilterHandle;
	            if (EventFilterSelected != null) {
	                string panelTag = string.Empty;
	                if (filter.PanelTag != null) {
	                    panelTag = filter.PanelTag.name;
	                }
	                EventFilterSelected(filter.CategoryId, panelTag);
	            }
        	}
        }
    }

    /// <summary>
    /// A background tap closes the list only when it is open and no chain is running.
    /// </summary>
    public void OnBgInput(ref POINTER_INFO ptr) {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			if (_transitionFinished && _isShowingFilter) {
            	ShowFilter();
			}
        }
    }
}
