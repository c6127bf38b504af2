/*
 * Coordinates the area map, the camera and the marker when a scenario is snapped to or jumped to.
 * AreaBuilder.Build hands it all three. The scenario methods hide the marker, start the area swap
 * and move the camera to the scenario's CameraPosX/CameraPosY and CameraScale, then play the
 * marker at MarkerPosX/MarkerPosY. The public methods that return IEnumerator only build
 * enumerators from the camera, so no camera change happens until the caller runs them.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Landetix.Model.Scenario;

namespace Landetix.GameComponent.WorldMap.Area
{
    public class WorldMapAreaViewManipulator : GameBehaviour
    {
        private WorldMapAreaControllerMap map;

        private WorldMapAreaCameraController cameraController;
        private TargetWarFieldPointController markerController;

        /// <summary>
        /// AreaBuilder.ReplaceAreas sets this after rebuilding the areas.
        /// </summary>
        public WorldMapAreaControllerMap Map
        {
            set { this.map = value; }
            get { return this.map; }
        }
        
        public void Initialize(WorldMapAreaControllerMap map, WorldMapAreaCameraController cameraController, TargetWarFieldPointController markerController)
        {
            this.map = map;
            this.cameraController = cameraController;
            this.markerController = markerController;
        }

        /// <summary>
        /// Only stops the marker effect and leaves the camera and the area unchanged.
        /// </summary>
        public void OnScenarioSelected(ScenarioModel model)
        {
            this.markerController.Stop();
        }

        public void OnScenarioSnapped(ScenarioModel model)
        {
            StartCoroutine(ShowEnumerator(model));
        }

        public void MoveCameraToCurrentScenarioImmediately(ScenarioModel model)
        {
            StartCoroutine(ShowEnumeratorChangeCameraImmediately(model));
        }

        /// <summary>
        /// Moves the camera to the scenario's position and scale, but does not change the shown
        /// area or play the marker.
        /// </summary>
        public void MoveInToScenario(ScenarioModel model)
        {
            this.markerController.Hide();
            MoveTo(model, () => { });
        }

        public IEnumerator MoveTo(Vector3 moveToPosition, float duration)
        {
            return this.cameraController.MoveTo(moveToPosition, duration);
        }

        /// <summary>
        /// The marker and the area are hidden as soon as this is called. The zoom waits until the
        /// returned enumerator is run.
        /// </summary>
        public IEnumerator ChangeScaleAndHideMarkerEnumerator(float scale, float duration)
        {
            this.markerController.Hide();
            this.map.Hide();
            return this.ChangeScaleEnumerator(scale, duration);
        }

        public IEnumerator ChangeScaleEnumerator(float scale, float duration)
        {
            return this.cameraController.ChangeScaleEnumerator(scale, duration);
        }

        public void HideMarker()
        {
            this.markerController.Hide();
        }

        private void MoveTo(ScenarioModel model, System.Action callback)
        {
            this.cameraController.MoveAndChangeScale(() =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                },
                new Vector3(model.CameraPosX, model.CameraPosY, 0.0f),
                model.CameraScale
            );
        }

        /// <summary>
        /// The camera jumps at once, so the marker plays in the same frame the area swap starts
        /// rather than after a camera tween.
        /// </summary>
        private IEnumerator ShowEnumeratorChangeCameraImmediately(ScenarioModel model)
        {
            this.markerController.Hide();
            StartCoroutine(this.map.ShowEnumerator(model.ID));

            this.cameraController.MoveAndChangeScaleImmediately(
                new Vector3(model.CameraPosX, model.CameraPosY, 0.0f),
                model.CameraScale
            );

            this.markerController.Play(() => { Debug.Log("Done"); }, new Vector2(model.MarkerPosX, model.MarkerPosY));
            yield break;
        }

        /// <summary>
        /// These coroutines yield nothing before their yield break, so every step runs inside
        /// StartCoroutine. The marker waits on the camera's callback, while the area swap runs on
        /// its own alongside it.
        /// </summary>
        private IEnumerator ShowEnumerator(ScenarioModel model)
        {
            this.markerController.Hide();
            StartCoroutine(this.map.ShowEnumerator(model.ID));

            this.cameraController.MoveAndChangeScale(() =>
                {
                    this.markerController.Play(() => { Debug.Log("Done"); }, new Vector2(model.MarkerPosX, model.MarkerPosY));
                },
                new Vector3(model.CameraPosX, model.CameraPosY, 0.0f),
                model.CameraScale
            );
            yield break;
        }

        /// <summary>
        /// Follows the same order as ShowEnumerator, but the camera first snaps to the target and
        /// plays its SlideMoveIn animation before the marker plays.
        /// </summary>
        private IEnumerator ShowEnumeratorMoveIn(ScenarioModel model)
        {
            this.markerController.Hide();
            StartCoroutine(this.map.ShowEnumerator(model.ID));

            this.cameraController.MoveInAndChangeScale(() =>
            {
                this.markerController.Play(() => { Debug.Log("Done"); }, new Vector2(model.MarkerPosX, model.MarkerPosY));
            },
                new Vector3(model.CameraPosX, model.CameraPosY, 0.0f),
                model.CameraScale
            );
            yield break;
        }

        private void Start()
        {

        }

        // Update is called once per frame
        private void Update()
        {

        }
    }

}
