using UnityEngine;
using System;
using TeldaRel.Scene;

// model
using Landetix.Model.CutScene;
using Landetix.Dao.MasterData;
using Landetix.Model.WorldMap;
using Landetix.GameComponent.CutScene.Controller;
using Landetix.GameComponent.CutScene.Controller.CutSceneAction;
using Landetix.GameComponent.Common.Sound;

namespace Landetix
{
	namespace GameComponent
	{
		namespace ScenarioOpening
		{
			namespace Controller
			{
				/// <summary>
				/// Plays a scenario opening cut scene: Initialize instantiates the cut-scene prefab
				/// under this object, loads the sound banks and registers itself to receive the
				/// back key, and Play builds the cut scene for CutSceneID and runs it. When it
				/// finishes, or when no cut scene exists for the ID, DonePlayAnimation stops sound,
				/// unloads the banks, drops the back-key registration and raises EndAnimation with
				/// the stored war-field model. Update replays whenever CutSceneID changes while the
				/// cut-scene object is inactive. Back forwards to the controller's skip, which ends
				/// the scene through the same completion callback.
				/// </summary>
				public class ScenarioOpeningController : GameBehaviour, IBackKeyAcceptable
				{
					[SerializeField]
					public int CutSceneID;
					/// <summary>
					/// Receives the model passed to the second Initialize overload; after the
					/// parameterless one it receives null.
					/// </summary>
					public event Action<AbstractWarFieldViewModel> EndAnimation = (AbstractWarFieldViewModel _model) => {};


					AbstractWarFieldViewModel warFieldViewModel;

					/// <summary>
					/// ID of the last started cut scene; compared in Update so a new CutSceneID
					/// triggers Play exactly once.
					/// </summary>
					int	currentCutSceneID;

					CutSceneController cutSceneController;
					
					void Update()
					{
						// The controller object is inactive after Play deactivates it and before
						// PlayCutScene activates it, or when no cut scene was found.
						if(cutSceneController!=null && !cutSceneController.gameObject.activeInHierarchy)
						{
							if(currentCutSceneID != CutSceneID)
							{
								Play();
							}
						}
					}
					
					public void Initialize()
					{
						// Loads the prefab by Resources path; the cast assumes the asset is a
						// GameObject.
						GameObject cutSceneRes = (GameObject)Resources.Load("Prefabs/CutScene/CutScene");
						
						GameObject cutSceneObj = (GameObject)GameObject.Instantiate(cutSceneRes);
						cutSceneObj.transform.parent = transform;
						// Disables the prefab's own UIRoot after parenting it under this object.
						cutSceneObj.GetComponent<UIRoot>().enabled = false;
						
						// This overload resets scale only when this object has a parent; the model
						// overload resets it in every case.
						if(transform.parent != null)
						{ cutSceneObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f); }
						
						// Load
						LoadSE();

						CutSceneController controller = cutSceneObj.GetComponent<CutSceneController>();
						controller.Initialize();
						
						// Called before the controller is stored and before any cut scene is
						// played.
						controller.SetActiveBack(true);
						
						this.cutSceneController = controller;
						
						// Registers with HistoryManager so Back is called; DonePlayAnimation
						// removes the registration.
						HistoryManager.PushBackableElem(this);
					}
					
					/**
                     * initiablize from war field model
                     */
					public void Initialize(AbstractWarFieldViewModel warFieldViewModel)
					{
						this.warFieldViewModel = warFieldViewModel;
						
						// The model's opening ID replaces any inspector value, so Update's next
						// check sees a change and plays it.
						CutSceneID = (int)warFieldViewModel.ScenarioOpeningID;
						
						GameObject cutSceneRes = (GameObject)Resources.Load("Prefabs/CutScene/CutScene");

						GameObject cutSceneObj = (GameObject)GameObject.Instantiate(cutSceneRes);
						cutSceneObj.transform.parent = transform;
						cutSceneObj.GetComponent<UIRoot>().enabled = false;
						cutSceneObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
						
						// Load
						LoadSE();

						CutSceneController controller = cutSceneObj.GetComponent<CutSceneController>();
						controller.Initialize();

						controller.SetActiveBack(true);
						
						this.cutSceneController = controller;
						
						HistoryManager.PushBackableElem(this);
					}
					
					void LoadSE()
					{
						DeALAudio.Instance.LoadBank("ScenarioOpeningSE");
						DeALAudio.Instance.LoadBank("CommonTextSE");
					}

					void UnloadSE()
					{
						DeALAudio.Instance.UnloadBank("CommonTextSE");
						DeALAudio.Instance.UnloadBank("ScenarioOpeningSE");
					}
					
					public void Play()
					{
						// Recorded before building, so even if building fails Update does not call
						// Play again every frame for the same ID.
						currentCutSceneID = CutSceneID;
						
						// Deactivating first resets the controller before PlayCutScene reactivates
						// it.
						this.cutSceneController.gameObject.SetActive(false);
						
						CutSceneBuilder<ScenarioCutSceneShotMaster, Landetix.Model.WorldMap.CutScene> cutSceneBulder = new CutSceneBuilder<ScenarioCutSceneShotMaster, Landetix.Model.WorldMap.CutScene>();
						ICutScene cutScene = cutSceneBulder.BuildCutSceneByCutSceneID((uint)CutSceneID);
						
						// No cut scene for this ID ends at once, with the same cleanup and event
						// as a normal finish.
						if(cutScene == null)
						{ DonePlayAnimation(); return; }
						
						PlayCutScene(cutScene, DonePlayAnimation);
					}
					
					public void Fadeout()
					{
					}
					

					void PlayCutScene(ICutScene cutScene, Action callback)
					{
						this.cutSceneController.gameObject.SetActive(true);
						
						// Wraps the callback so a null callback is tolerated when the scene
						// completes.
						this.cutSceneController.PlayCutScene(cutScene, () => {
							if(callback != null)
							{ callback.Invoke(); }
						});
					}


					public void Back()
					{
						if(this.cutSceneController != null)
						{
							this.cutSceneController.OnSkip();
						}
					}

					void StopSound()
					{
						if(cutSceneController != null)
						{
							// Searches children of the cut-scene object for a sound controller and
							// stops it if one exists.
							var soundController = cutSceneController.transform.GetComponentInChildren<ScenarioSoundActionController>();
							if(soundController != null)
							{
								soundController.Stop();
							}
						}
					}


					void DonePlayAnimation()
					{
						StopSound();

						UnloadSE();

						// Unregistered before EndAnimation so the back key no longer reaches this
						// controller once listeners act.
						HistoryManager.RemoveBackableElem(this);
						EndAnimation(warFieldViewModel);
						Debug.Log("done!");
					}
				}
			}
		}
	}
}
