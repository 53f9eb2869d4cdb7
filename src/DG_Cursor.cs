using UnityEngine;
using Firebase.Analytics;

/* 
 * DG_Cursor
 * 
 * Dungeon 씬 - Cursor
 * 
 * 인벤토리와 필드 사이에서 커서를 관리하는 스크립트
 * 
 * 동작구조
 * 1. 인벤토리를 클릭하고 있으면 인벤토리의 속성,이미지를 불러옴
 * 2. 손에 탑이 있으면 마우스 커서 위치에 해당 탑이미지가 띄어짐
 * 
 * 3. 마우스를 떼면
 * 4. 필드에 놓을 수 있으면 놓고 아니면 취소
 * 
 * 6. 원래 혼자사용하던 스크립트였지만 DG_Cursor.instance.Clear()로 싱글턴으로 액세스 가능
 */

public class DG_Cursor : MonoBehaviour
{
    //스크립트 다른 곳에서 접근하기 위해서
    public static DG_Cursor instance = null;

    //카메라 null이면 자동으로 할당됨
    public static Camera uiCamera;

    public GameObject pfTop;

    public static GameObject goSlot0;
    private static GameObject goSlot1;
    public Transform tfField;

    public Transform tfTrans;
    UISprite uiSprite;
    Vector3 v3PrevPos, v1f, v2f;
    Vector3 v3Pos = new Vector3(-500f, -500f, 0f);
    static UIAtlas mAtlas;

    public static TopData_DG tdHand; //마우스가 들고 있는 탑 정보
    public bool blGrab;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    void Start()
    {
        tfTrans = transform;
        uiSprite = GetComponent<UISprite>();

        if (uiCamera == null)
        {
            uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        }
    }

    void Update()
    {
        //마우스 입력에 따라서 커서를 이동
        if (Input.GetMouseButtonDown(0))
        {
            // Physics.Raycast hits only 3D colliders, so slots and the field need 3D colliders
            // with these tags.
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition); // 원점과 방향을 가진 광선 생성
            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast(ray, out hit, Mathf.Infinity)) // hit는 광선세기, 광선은 계속 나가므로
            {
                if (hit.collider.tag == "Inventory" && !DG_Main._instance.newDialog)
                {
                    //인벤에서 마우스 왼쪽 클릭을 떼지 않는 동안 손에 집기
                    goSlot0 = hit.collider.gameObject;

                    if (goSlot0.GetComponent<DG_TopSlot>().tdSlot != null && !DG_Main._instance.newDialog)
                    {
                        // A slot whose piece is running cannot be picked up.
                        if (!goSlot0.GetComponent<DG_TopSlot>().blRunning)
                        {
                            tdHand = goSlot0.GetComponent<DG_TopSlot>().tdSlot;

                            goSlot0.GetComponent<DG_TopSlot>().PickUp();

                            v3PrevPos = Input.mousePosition;
                            // The history starts at the press point, in the units v3Pos is kept in,
                            // not at the last drag's positions.
                            v2f = v1f = v3Pos = uiCamera != null ? new Vector3(Mathf.Clamp01(v3PrevPos.x / Screen.width), Mathf.Clamp01(v3PrevPos.y / Screen.height), 0f) : v3PrevPos;
                            blGrab = true;
                        }
                    }
                    else
                    {
                        Clear();
                    }
                }
            }
        }
        if (Input.GetMouseButton(0))
        {
            // History shifts by one frame, so v3PrevPos ends three held frames behind v3Pos, or
            // at the press point on a shorter drag.
            if (blGrab && !goSlot0.GetComponent<DG_TopSlot>().blRunning)
            {
                v3PrevPos = v2f;
                v2f = v1f;
                v1f = v3Pos;
                v3Pos = Input.mousePosition;
                Set(tdHand);
            }
            else
            {
                // If the slot starts running during the drag, the grab is dropped and the cursor
                // hidden.
                blGrab = false;
                Set(null);
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            //핸드에 탑이 들려 있을 때만
            if (blGrab && tdHand != null)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition); // 원점과 방향을 가진 광선 생성
                RaycastHit hit = new RaycastHit();
                if (Physics.Raycast(ray, out hit, Mathf.Infinity)) // hit는 광선세기, 광선은 계속 나가므로
                {
                    if (hit.collider.tag == "Inventory")
                    {
                        goSlot1 = hit.collider.gameObject;

                        // An empty target takes the piece. A target with the same level cancels.
                        // Any other idle target swaps, and a running one cancels.
                        if (goSlot1.GetComponent<DG_TopSlot>().tdSlot == null)
                        {
                            goSlot0.GetComponent<DG_TopSlot>().Set(null);
                            goSlot1.GetComponent<DG_TopSlot>().Set(tdHand);
                        }
                        else if (goSlot0.GetComponent<DG_TopSlot>().tdSlot.inTopLv == goSlot1.GetComponent<DG_TopSlot>().tdSlot.inTopLv)
                        {
                            goSlot0.GetComponent<DG_TopSlot>().Cancel();
                        }
                        else if (!goSlot1.GetComponent<DG_TopSlot>().blRunning)
                        {
                            TopData_DG tempdata = goSlot0.GetComponent<DG_TopSlot>().tdSlot;
                            goSlot0.GetComponent<DG_TopSlot>().Set(goSlot1.GetComponent<DG_TopSlot>().tdSlot);
                            goSlot1.GetComponent<DG_TopSlot>().Set(tempdata);
                        }
                        else
                        {
                            goSlot0.GetComponent<DG_TopSlot>().Cancel();
                        }
                    }
                    else if (hit.collider.tag == "Field")
                    {
                        // Throws only while pieces on the field are below FieldMax. Otherwise the
                        // piece goes back.
                        if (DG_Main._instance.FieldNow < DG_Main._instance.FieldMax)
                        {
                            //필드에 탑을 던져준다.
                            Vector3 v3 = Vector3.zero;
                            // With uiCamera set, both points were stored as 0..1 screen fractions,
                            // e.g. 0.4 to 0.55 gives x = 0.15 * 7 = 1.05.
                            v3.x = v3Pos.x - v3PrevPos.x;
                            v3.y = v3Pos.y - v3PrevPos.y;
                            FieldDrop(goSlot0, v3 * 7.0f, tdHand, tfTrans);

                            //클릭 후 필드에 던지기
                            FirebaseAnalytics.LogEvent("act_shoot");
                        }
                        else
                        {
                            goSlot0.GetComponent<DG_TopSlot>().Cancel();
                        }
                    }
                    else
                    {
                        goSlot0.GetComponent<DG_TopSlot>().Cancel();
                    }
                }
                else
                {
                    goSlot0.GetComponent<DG_TopSlot>().Cancel();
                }
            }
            
            // Runs on every release so a stale piece is never carried into the next drag.
            tdHand = null;
            Set(null);

            v3Pos = Vector3.zero;
            blGrab = false;
        }

        if (uiCamera != null)
        {
            // Pixels become a viewport fraction. Clamping pins the cursor to the screen edge.
            v3Pos.x = Mathf.Clamp01(v3Pos.x / Screen.width);
            v3Pos.y = Mathf.Clamp01(v3Pos.y / Screen.height);

            tfTrans.position = uiCamera.ViewportToWorldPoint(v3Pos);

            if (uiCamera.orthographic)
            {
                // Keeps the sprite on whole units under an orthographic camera.
                tfTrans.localPosition = new Vector3(Mathf.Round(tfTrans.localPosition.x),
                                                Mathf.Round(tfTrans.localPosition.y),
                                                tfTrans.localPosition.z);
            }
        }
        else
        {
            Debug.Log("uiCamera == null");

            // Without a UI camera, pixels are shifted to be relative to the screen centre.
            v3Pos.x -= Screen.width * 0.5f;
            v3Pos.y -= Screen.height * 0.5f;
            v3Pos.x = Mathf.Round(v3Pos.x);
            v3Pos.y = Mathf.Round(v3Pos.y);
            tfTrans.localPosition = v3Pos;
        }
    }

    /// <summary>탑 던지기</summary>
    /// <param name="goSlot">탑이 있는 슬롯</param>
    /// <param name="v3Speed">탑 던지는 방향</param>
    /// <param name="tdHand">탑 정보</param>
    /// <param name="tfPosition">탑 초기 위치</param>
    public void FieldDrop(GameObject goSlot, Vector3 v3Speed, TopData_DG tdHand, Transform tfPosition)
    {
        // The piece starts at the cursor. Its "go_" name prefix is what the boss checks for.
        goSlot.GetComponent<DG_TopSlot>().Field();

        GameObject goNewTop = GameObject.Instantiate(pfTop, tfPosition);
        goNewTop.name = "go_" + goSlot.name;
        goNewTop.GetComponent<DG_Top>().Set(goSlot.name, tdHand);

        // SetParent keeps the world position by default, so the piece stays under the cursor.
        goNewTop.transform.SetParent(tfField);

        goNewTop.GetComponent<Rigidbody2D>().AddForce(v3Speed);
    }
    public void Clear()
    {
        if (instance != null)
            Set(null);
    }
    /// <summary>
    /// Works on the singleton, not this instance. Null hides the cursor sprite.
    /// </summary>
    public void Set(TopData_DG tdHand = null)
    {
        if (tdHand != null)
        {
            if (instance.uiSprite)
            {
                instance.uiSprite.enabled = true;
                instance.uiSprite.spriteName = tdHand.stSpriteName;
                instance.uiSprite.MakePixelPerfect();
            }
        }
        else
        {
            instance.uiSprite.enabled = false;
        }
    }
}
