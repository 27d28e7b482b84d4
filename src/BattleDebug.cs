/*
 * A debug-build-only IMGUI menu. It lets a tester tap a battlefield zone, pick a team and a card,
 * and place that troop in the zone, or run one of two preset battlefield scenarios. _state picks
 * which controls OnGUI draws. Start hooks every zone's BTButton to ZoneInputDelegate, which starts
 * and ends the zone flow. State changes made from the menu go through SetStateDeferred, and the
 * overlay button is moved on and off its parent as menus open and close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleDebug : MonoBehaviour {
    /// <summary>
    /// Steps of the debug menu. OnGUI draws a different set of controls for each step, and Default
    /// shows only the Debug Options button.
    /// </summary>
    public enum State {
        Default,
        DebugOptionsButtonPressed,
        BattlefieldScenariosPressed,
        ZoneSelected,
        SelectingTeamToPlace,
        SelectingCardToPlace
    }
    
    State _state;
    public State state { get { return _state; } }
    
	/// <summary>
	/// Sized to the whole screen in Awake. It is passed to Util.CenterOnParent when a menu opens
	/// and to Util.MoveOffParent when the flow finishes or is cancelled.
	/// </summary>
	public UIButton overlayButton;
    
	/// <summary>
	/// These carry the chosen zone and team across the ZoneSelected, SelectingTeamToPlace and
	/// SelectingCardToPlace steps. The placement and scenario buttons reset them to null and
	/// Team.None.
	/// </summary>
	Zone _selectedZone;
	Team _selectedTeam;
	/// <summary>
	/// IMGUI keeps no state of its own for these, so the card list's scroll offset and filter text
	/// are stored here between frames. The filter is never cleared, so it carries over to the next
	/// placement.
	/// </summary>
	Vector2 _cardListScrollPos = new Vector2();
	string _cardListFilter = string.Empty;
    
    /// <summary>
    /// Changes the state at once, unlike SetStateDeferred, which is what OnGUI and the tap handler
    /// use.
    /// </summary>
    public void SetState(State inState) {
        _state = inState;
    }
    
    /// <summary>
    /// The new state only lands at end of frame. This keeps the controls of the current frame's
    /// Layout and Repaint passes identical even when a button click changes the menu.
    /// </summary>
    public void SetStateDeferred(State inState) {
        StartCoroutine(ChangeState(inState));
    }
    
    public IEnumerator ChangeState(State newState) {
        yield return new WaitForEndOfFrame();
        _state = newState;
    }
    
    /// <summary>
    /// Stretches the overlay to the screen size and starts it off its parent, which matches the
    /// Default state.
    /// </summary>
    public void Awake() {
        overlayButton.width = Screen.width;
		overlayButton.height = Screen.height;
		Util.MoveOffParent(overlayButton);
    }

	public void Start() {
        if (Debug.isDebugBuild) {
			// Walks lanes A to C and zones BlueBase to YellowBase inclusive, casting the loop ints
			// back to the enums, so both ranges must be contiguous. A zone without a BTButton gets
			// no tap handler.
			for (int laneIndex = (int)LaneID.A; laneIndex <= (int)LaneID.C; ++laneIndex) {
				for (int zoneIndex = (int)ZoneID.BlueBase; zoneIndex <= (int)ZoneID.YellowBase; ++zoneIndex) {
					Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[(LaneID)laneIndex][(ZoneID)zoneIndex];
					
					BTButton btn = zone.GetComponent<BTButton>();
					if (btn != null) {
						btn.SetInputDelegate(ZoneInputDelegate);	
					}
				}	
			}
        }
    }
    
    public void OnGUI() {
        if (Debug.isDebugBuild) {
            // Every menu is laid out in a column that is half the screen wide, centred
            // horizontally, with a 10-pixel margin at the top and bottom.
            GUILayout.BeginArea(new Rect(Screen.width / 4f, 10f, Screen.width / 2f, Screen.height - 20f));
            
            switch (_state) {
                case State.ZoneSelected:
				// If no zone is selected or the selected zone is occupied, this step draws
				// nothing. The two steps after it use the same guard.
				if (_selectedZone != null && !_selectedZone.IsOccupied) {
                    
					if (GUILayout.Button("Place Troop in Lane " + _selectedZone.LaneID + " Zone " + _selectedZone.ZoneID))
                        SetStateDeferred(State.SelectingTeamToPlace);
						
					if (GUILayout.Button("Cancel")) {
						_selectedZone = null;
						_selectedTeam = Team.None;
						Util.MoveOffParent(overlayButton);
						SetStateDeferred(State.Default);
					}
				}
                    
                break;
                
                case State.SelectingTeamToPlace:
				if (_selectedZone != null && !_selectedZone.IsOccupied) {				
					GUILayout.Box("Choose Team");
					
					if (GUILayout.Button("Blue Team")) {
						_selectedTeam = Team.BlueTeam;
						SetStateDeferred(State.SelectingCardToPlace);
					}
					
					if (GUILayout.Button("Yellow Team")) {
						_selectedTeam = Team.YellowTeam;
						SetStateDeferred(State.SelectingCardToPlace);
					}
					
					if (GUILayout.Button("Cancel")) {
						_selectedTeam = Team.None;
						SetStateDeferred(State.ZoneSelected);
					}
				}
                break;
                
                case State.SelectingCardToPlace:
				if (_selectedZone != null && !_selectedZone.IsOccupied) {
					GUILayout.BeginHorizontal();
					GUILayout.Label("Filter:", GUILayout.Width(Screen.width / 8f));
					_cardListFilter = GUILayout.TextField(_cardListFilter);
					GUILayout.EndHorizontal();
					
					_cardListScrollPos = GUILayout.BeginScrollView(_cardListScrollPos, false, true);
					
					foreach(CsvCard card in The.One.csvMgr.cards) {
						// Cards whose role is "T" are never listed. The filter is a
						// case-insensitive substring match, so an empty filter lists every other
						// card.
						if (card.role != "T" && card.name.ToLower().Contains(_cardListFilter.ToLower())) {
							if (GUILayout.Button(card.name)) {    
								// The clicked row is looked up again by name through GetCard and
								// placed for the chosen team in the selected zone's lane and zone.
								// The selection is then reset and the menu returns to Default.
								The.One.battleMgr.battlefield.PlaceTroop(_selectedTeam, The.One.csvMgr.GetCard(card.name), _selectedZone.LaneID, _selectedZone.ZoneID);
								_selectedTeam = Team.None;
								_selectedZone = null;
								SetStateDeferred(State.Default);
								Util.MoveOffParent(overlayButton);
							}
						}
					}
					
					GUILayout.EndScrollView();
					
					// Goes back one step and clears only the team, so the selected zone is kept.
					if (GUILayout.Button("Cancel")) {
						_selectedTeam = Team.None;
						SetStateDeferred(State.SelectingTeamToPlace);
					}
				}
                break;
                
                case State.DebugOptionsButtonPressed:
                if (GUILayout.Button("Battlefield Scenarios")) {
                    SetStateDeferred(State.BattlefieldScenariosPressed);
                }
                
                if (GUILayout.Button("Cancel")) {
					Util.MoveOffParent(overlayButton);
                    SetStateDeferred(State.Default);
                }
                break;
                
                case State.BattlefieldScenariosPressed:
                // After building its layout, each scenario clears the selection and closes the
                // menu.
                if (GUILayout.Button("Self-Destruct Base")) {
                    ScenarioSelfDestructBase();
					_selectedTeam = Team.None;
					_selectedZone = null;
					SetStateDeferred(State.Default);
					Util.MoveOffParent(overlayButton);
                }
				
				if (GUILayout.Button("Gajilion Yellow Troops")) {
					GajillionTroops();
					_selectedTeam = Team.None;
					_selectedZone = null;
					SetStateDeferred(State.Default);
					Util.MoveOffParent(overlayButton);
				}
                
				if (GUILayout.Button("Back")) {
					SetStateDeferred(State.DebugOptionsButtonPressed);	
				}
                break;
                
                default:
                if (GUILayout.Button("Debug Options")) {
					Util.CenterOnParent(overlayButton);
                    SetStateDeferred(State.DebugOptionsButtonPressed);
                }
                break;
            }
            
            GUILayout.EndArea();
        }
    }
    
	public void ZoneInputDelegate(ref POINTER_INFO ptr) {
		// Only taps are handled. Tapping the selected zone again deselects it and closes the menu.
		// Tapping any other zone selects it and jumps to ZoneSelected from whatever step was
		// showing.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			// Start registers this delegate only on zone BTButtons, so the target is cast to
			// BTButton and its sibling Zone component is read.
			BTButton button = (BTButton)ptr.targetObj;
			Zone zone = button.GetComponent<Zone>();
			if (_selectedZone == zone) {
				Util.MoveOffParent(overlayButton);
				_selectedZone = null;
				SetStateDeferred(State.Default);
			}
			else {
				Util.CenterOnParent(overlayButton);
		        _selectedZone = zone;
		        SetStateDeferred(State.ZoneSelected);
			}
		}
	}
    
    public void ScenarioSelfDestructBase() {
        // Clears the lanes first. It then puts a Yellow SECTION EIGHTER in YellowTube and a Blue
        // SMC GRUNT in Yellow8 in each of lanes A, B and C.
        ClearBattlefield();
        
        The.One.battleMgr.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("SECTION EIGHTER"), LaneID.A, ZoneID.YellowTube);
        The.One.battleMgr.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("SECTION EIGHTER"), LaneID.B, ZoneID.YellowTube);
        The.One.battleMgr.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("SECTION EIGHTER"), LaneID.C, ZoneID.YellowTube);
        
        The.One.battleMgr.battlefield.PlaceTroop(Team.BlueTeam, The.One.csvMgr.GetCard("SMC GRUNT"), LaneID.A, ZoneID.Yellow8);
        The.One.battleMgr.battlefield.PlaceTroop(Team.BlueTeam, The.One.csvMgr.GetCard("SMC GRUNT"), LaneID.B, ZoneID.Yellow8);
        The.One.battleMgr.battlefield.PlaceTroop(Team.BlueTeam, The.One.csvMgr.GetCard("SMC GRUNT"), LaneID.C, ZoneID.Yellow8);
    }
    
    public void GajillionTroops() {
        ClearBattlefield();
        
		for (int laneIndex = (int)LaneID.A; laneIndex <= (int)LaneID.C; ++laneIndex) {
			// Zone indices 5 through 18 are cast straight to ZoneID, giving 14 Yellow SMC GRUNT
			// placements per lane.
			for (int zoneIndex = 5; zoneIndex <= 18; ++zoneIndex) {
				The.One.battleMgr.battlefield.PlaceTroop(Team.YellowTeam, The.One.csvMgr.GetCard("SMC GRUNT"), (LaneID)laneIndex, (ZoneID)zoneIndex); 
			}
		}
    }
    
    public void ClearBattlefield() {
		// Recycles the occupant of zones One through NineTeen in each lane and skips zones that
		// are empty.
		for (int laneIndex = (int)LaneID.A; laneIndex <= (int)LaneID.C; ++laneIndex) {
			for (int zoneIndex = (int)ZoneID.One; zoneIndex <= (int)ZoneID.NineTeen; ++zoneIndex) {
                TroopSprite occupant = The.One.battleMgr.battlefield.battleLanes.zoneDict[(LaneID)laneIndex][(ZoneID)zoneIndex].Occupant;
                if (occupant != null) {
                    occupant.Recycle();
                }
			}
		}
    }
}
