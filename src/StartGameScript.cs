/*
 * Runs the start sequence of a single-player round in three phases inside Update. After
 * PlayerController raises its animation event, the player's bases are highlighted and outlined,
 * and an arrow panel and a click trigger are created for each of them. A click that hits the
 * "Start" layer swaps the materials back, hides outlines, sets FirstPath on the controller and
 * raises StartNotification. The next mouse release then starts field generation, boss audio and
 * every base's spawner, and destroys this object.
 */
using Brimerel.AudioScripts;
using Brimerel.BaseScripts;
using Brimerel.GenerationScripts;
using Brimerel.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brimerel
{
    public class StartGameScript : MonoBehaviour
    {
        public Material MaterialToReplace;
        public Material HighlightingMaterial;
        public RectTransform ArrowPanelRect;
        public GameObject ClickTriggerGameObject;

        /// <summary>
        /// Set once setup has run, so the arrows and click triggers are created only once.
        /// </summary>
        private bool canBeStarted;

        /// <summary>
        /// While set, it blocks both the setup and the start click.
        /// </summary>
        public bool isLocked;
        private Canvas canvas;
        private Base ownBase;
        private bool animationFinished;
        private PlayerController playerController;

        /// <summary>
        /// One arrow per player base, in Base.BaseList order; Update relies on that order to match
        /// arrows to bases.
        /// </summary>
        private List<RectTransform> ArrowRects = new List<RectTransform>();
        /// <summary>
        /// Arrow scale at an orthographic camera size of 1; larger sizes shrink the arrows
        /// proportionally.
        /// </summary>
        public float ArrowPanelScale = 20;

        public event EventHandler<StartGameNotification> StartNotification;

        public class StartGameNotification : EventArgs
        {
            public bool Start;
        }

        private void Start()
        {
            // Requires PlayerController.main to exist when this starts, since the animation event
            // is what unlocks setup.
            PlayerController.main.AnimationFinishedEvent += new EventHandler<EventArgs>(OnStartAnimationFinished);
        }

        public void Init(Base b)
        {
            ownBase = b;
        }

        private void OnStartAnimationFinished(object sender, EventArgs e)
        {
            animationFinished = true;
        }

        /// <summary>
        /// Passing false does nothing; true highlights each base of the local player and gives it
        /// an arrow and a click trigger, then removes the trigger template.
        /// </summary>
        public void SetCanBeStarted(bool b)
        {
            if (b)
            {
                canBeStarted = b;
                canvas = FindObjectOfType<Canvas>();
                foreach (Base castle in Base.BaseList)
                {
                    if (castle.Player == FieldGeneration.main.player)
                    {
                        changeBaseMaterial(castle);
                        if (castle.outline != null)
                        {
                            castle.outline.SetActive(true);
                        }
                        RectTransform arrowRect = Instantiate<GameObject>(ArrowPanelRect.gameObject).GetComponent<RectTransform>();
                        arrowRect.SetParent(CollectionGUI.main.transform, true);
                        ArrowRects.Add(arrowRect);
                        GameObject clickTrigger = Instantiate<GameObject>(ClickTriggerGameObject);
                        clickTrigger.transform.position = castle.transform.position;
                        clickTrigger.transform.rotation = castle.transform.rotation;
                        clickTrigger.transform.SetParent(base.transform);
                    }
                }
                // The template is destroyed only after all copies have been made.
                Destroy(ClickTriggerGameObject);
            }
        }

        /// <summary>
        /// Phases are chosen by state each frame: first wait for the controller, then after
        /// FirstPath wait for a release, otherwise set up and track arrows.
        /// </summary>
        private void Update()
        {
            if (playerController == null)
            {
                playerController = PlayerController.main;
            }
            else if (playerController.FirstPath)
            {
                // The first left-button release after FirstPath is set, which can be the release
                // of the click that started the game, starts the round.
                if (Input.GetMouseButtonUp(0))
                {
                    PlayerController.main.GetComponent<FieldGeneration>().running = true;
                    if (BossAudioController.main != null)
                    {
                        BossAudioController.main.StartGame();
                    }
                    foreach (Base castle in Base.BaseList)
                    {
                        castle.SpawnPoint.GetComponent<BaseScripts.SpawnScript>().enabled = true;
                    }
                    // Removing this object ends the start sequence, so none of these phases run
                    // again.
                    Destroy(base.gameObject);
                }
            }
            else
            {
                if (!canBeStarted && animationFinished && !isLocked)
                {
                    SetCanBeStarted(true);
                }
                if (canBeStarted)
                {
                    if (Input.GetMouseButtonDown(0) && !isLocked)
                    {
                        RaycastHit hitInfo = new RaycastHit();
                        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                        Debug.DrawRay(ray.origin, ray.direction * 500f, Color.black, 5f);
                        // Only colliders on the "Start" layer within 500 units count as a hit.
                        int layerMask = LayerMask.GetMask(new string[] { "Start" });
                        if (Physics.Raycast(ray, out hitInfo, 500f, layerMask))
                        {
                            startSinglePlayerGame();
                            foreach (RectTransform arrowRect in ArrowRects)
                            {
                                Destroy(arrowRect.gameObject);
                            }
                        }
                    }
                    // Index counts only the player's bases, matching the order in which
                    // SetCanBeStarted filled ArrowRects.
                    int index = 0;
                    foreach (Base castle in Base.BaseList)
                    {
                        if (castle.Player == FieldGeneration.main.player)
                        {
                            Vector2 localPoint;
                            // Places each arrow 4 units along the base's up axis, converted from
                            // world to screen to canvas coordinates.
                            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.GetComponent<RectTransform>(), Camera.main.WorldToScreenPoint(castle.transform.position + (castle.transform.up * 4f)), canvas.worldCamera, out localPoint);
                            ArrowRects[index].localPosition = new Vector3(localPoint.x, localPoint.y, 0f);
                            // Dividing by orthographicSize keeps arrows steady relative to the
                            // world: a scale of 20 at size 10 gives 2, at size 20 gives 1.
                            ArrowRects[index].localScale = (Vector3.one / Camera.main.orthographicSize) * ArrowPanelScale;
                            ArrowRects[index].rotation = Quaternion.identity;
                            index++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises the event only when there are subscribers, always with Start set to true.
        /// </summary>
        private void SendStartNotification()
        {
            if (StartNotification != null)
            {
                StartGameNotification notification = new StartGameNotification
                {
                    Start = true
                };
                this.StartNotification(this, notification);
            }
        }

        /// <summary>
        /// Undoes the highlight of the player's bases and hides the outline of all bases before
        /// FirstPath is set.
        /// </summary>
        private void startSinglePlayerGame()
        {
            foreach (Base castle in Base.BaseList)
            {
                if (castle.Player == FieldGeneration.main.player)
                {
                    changeBaseMaterial(castle);
                }
                if (castle.outline != null)
                {
                    castle.outline.SetActive(false);
                }
            }
            playerController.FirstPath = true;
            // Runs the controller's Update once right away with FirstPath already set.
            playerController.Update();
            SendStartNotification();
        }

        /// <summary>
        /// Swaps the two materials in both directions, so a second call on the same base restores
        /// its original look.
        /// </summary>
        private void changeBaseMaterial(Base Base)
        {
            foreach (MeshRenderer renderer in Base.GetComponentsInChildren<MeshRenderer>())
            {
                if (renderer.sharedMaterial.Equals(MaterialToReplace))
                {
                    renderer.sharedMaterial = HighlightingMaterial;
                }
                else if (renderer.sharedMaterial.Equals(HighlightingMaterial))
                {
                    renderer.sharedMaterial = MaterialToReplace;
                }
            }
        }
    }
}
