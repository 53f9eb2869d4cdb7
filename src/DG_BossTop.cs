/*
 * Drives the dungeon's boss top. It drifts under small random forces, pulses an area skill on a
 * random cooldown, and loses health whenever an object whose name starts with "go" hits it. Each
 * hit pays gold through DG_Main, shows a pooled damage label and flashes the health bar; while
 * DG_Main's combo flag stays on, the hit repeats every half second. At zero health it hands
 * control back to DG_Main.BossTop, pays a final reward that grows with the seconds survived, and
 * destroys itself. Health, reward and drift strength all scale with DG_Main.BossIndex.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class DG_BossTop : MonoBehaviour
{
    int Health;
    int maxHealth;
    int Damage;
    /// <summary>
    /// Counts down by one each second from 0, so it goes negative; the final reward uses 60 minus
    /// it.
    /// </summary>
    int aliveTime;
    long PlusGold;

    public GameObject efDamage;
    public List<GameObject> poolList;

    public UISprite hpBar;
    public UISprite uiEvent;
    public CircleCollider2D Skill_1_Collider;
    public ParticleSystem ptSkill_1;
    public ParticleSystem ptFire;
    public ParticleSystem ptCrush;
    IEnumerator CorCoolTime;

    public bool blRunning;
    bool blHPeffect;

    void Start()
    {
        //이펙트 색 세팅
        Ptc_Color();

        //시작 신호 오디오 재생
        Cs_Audio.instance.AudioDrag();

        //탑 hp
        Health = (DG_Main._instance.BossIndex + 1) * 1000;

        //로컬 변수 셋팅
        hpBar = GameObject.Find("Boss_HP_Gauge").GetComponent<UISprite>();
        hpBar.fillAmount = 1.0f;
        hpBar.color = Color.red;
        aliveTime = 0;
        // Keeps the starting health, (BossIndex + 1) × 1000, e.g. 3000 for index 2, so the bar can
        // be scaled by it.
        maxHealth = Health;
        // Gold per hit is 2 × inLv^4: with inLv 3 that is 162, doubled while blGold is set.
        PlusGold = (long)(Mathf.Pow(Cs_Connect.instance.inLv, 4) * 2);
        poolList = new List<GameObject>();

        //데미지 이펙트 풀링 생성
        DG_Main._instance.goTarget = this.gameObject;
        SetPooling();

        //스킬 1 초기 셋팅
        Skill_1_Collider.enabled = false;
        // The enumerator is kept in a field, but later cooldowns are restarted by name from
        // Use_Skill_1.
        CorCoolTime = Skill_1_CoolTime();
        StartCoroutine(CorCoolTime);

        //보스탑 움직인다
        StartCoroutine("CrtMove1");

        //살아남기
        StartCoroutine("Alive");

        blRunning = true;
    }

    void Ptc_Color()
    {
        var mainModule = ptFire.main;
        // Index 0 and any value above 5 keep the prefab's colour.
        switch (DG_Main._instance.BossIndex)
        {
            case 1:
                mainModule.startColor = Color.yellow;
                break;
            case 2:
                mainModule.startColor = Color.gray;
                break;
            case 3:
                mainModule.startColor = Color.red;
                break;
            case 4:
                mainModule.startColor = Color.blue;
                break;
            case 5:
                mainModule.startColor = Color.black;
                break;
        }
    }

    IEnumerator Alive()
    {
        // Restarts itself each second while health is positive; once health is gone the chain
        // ends.
        if (Health > 0)
        {
            aliveTime--;
            yield return new WaitForSeconds(1.0f);
            StartCoroutine("Alive");
        }
    }

    IEnumerator Skill_1_CoolTime()
    {
        // The integer overload is used, so the wait is a whole 5 to 9 seconds, never 10.
        float coolTime = Random.Range(5, 10);
        yield return new WaitForSeconds(coolTime);
        StartCoroutine("Use_Skill_1");
    }

    IEnumerator Use_Skill_1()
    {
        ptSkill_1.Play();
        yield return new WaitForSeconds(1.0f);
        Skill_1_Collider.enabled = true;
        // From 60 the radius takes 12 steps of 0.05 s, about 0.6 s, to reach 180, then it goes
        // back to 60 and the collider is off until the next use.
        while (Skill_1_Collider.radius < 180.0f)
        {
            Skill_1_Collider.radius += 10.0f;
            yield return new WaitForSeconds(0.05f);
        }
        Skill_1_Collider.radius = 60.0f;
        Skill_1_Collider.enabled = false;
        // Starting the cooldown again makes the skill repeat for as long as the boss exists.
        StartCoroutine("Skill_1_CoolTime");
    }

    IEnumerator OnCollisionEnter2D(Collision2D collision)
    {
        // Tops thrown from the inventory are named "go_" plus the slot name, which this prefix
        // test matches.
        if (collision.gameObject.name.Substring(0, 2) == "go")
        {
            // Damage is the top's power, doubled while blPower is set; the combo loop below reuses
            // this value.
            Damage = collision.gameObject.GetComponent<DG_Top>().inTopPower * (DG_Main._instance.blPower ? 2 : 1);

            //충돌 파편 이펙트
            Vector3 v3 = new Vector3((collision.transform.position.x - transform.position.x) * 0.5f, (collision.transform.position.y - transform.position.y) * 0.5f, -0.6f);
            // Places the debris effect halfway toward the hitting top, scaled by 500 into local
            // units.
            ptCrush.transform.localPosition = v3 * 500;

            Mng_Collision();
            DG_Main._instance.GoldGain(PlusGold * (DG_Main._instance.blGold ? 2 : 1), 0);

            //콤보 어택 시스템
            while (DG_Main._instance.blComboAttack)
            {
                // Repeats the hit every 0.5 s until DG_Main clears blComboAttack; the death branch
                // of Mng_Collision also clears it.
                yield return new WaitForSeconds(0.5f);

                if (DG_Main._instance.blComboAttack)
                {
                }
                else
                {
                    break;
                }

                Mng_Collision();
            }
        }
    }

    void Mng_Collision()
    {
        //오디오
        Cs_Audio.instance.AudioCrush();

        //부딪히는 이펙트
        if (!DG_Main._instance.blComboAttack)
        {
            // During a combo only the sound, damage and label repeat, not the debris burst.
            ptCrush.Play();
        }

        //충돌시 데미지 계산
        Health -= Damage;

        //hp 감소 이펙트
        StartCoroutine("HP_Effect");
        //데미지 이펙트
        DamageEffect(Damage);

        //hp 감소
        hpBar.fillAmount -= ((float)Damage / (float)maxHealth);
        //hp 바닥나면 파괴
        if (Health <= 0)
        {
            // Turning the collider off first stops further hits before Destroy takes effect at the
            // end of the frame.
            gameObject.GetComponent<PolygonCollider2D>().enabled = false;

            DG_Main._instance.blComboAttack = false;

            // Started on DG_Main so the coroutine keeps running after this object is destroyed.
            DG_Main._instance.StartCoroutine(DG_Main._instance.BossTop());

            // The final reward is (60 − aliveTime) × inLv^4. With aliveTime at −10 and inLv 3 that
            // is 70 × 81 = 5670, doubled with blGold.
            PlusGold = (60 - aliveTime) * (long)Mathf.Pow(Cs_Connect.instance.inLv, 4) * (DG_Main._instance.blGold ? 2 : 1);
            DG_Main._instance.GoldGain(PlusGold, 0);
            Destroy(this.gameObject);
        }
    }

    IEnumerator HP_Effect()
    {
        // The flag stops overlapping hits from stacking flashes; one flash is two colour swings
        // over about 0.6 s.
        if (!blHPeffect)
        {
            blHPeffect = true;
            hpBar.GetComponent<TweenColor>().PlayForward();
            yield return new WaitForSeconds(0.2f);
            hpBar.GetComponent<TweenColor>().PlayReverse();
            yield return new WaitForSeconds(0.2f);
            hpBar.GetComponent<TweenColor>().PlayForward();
            yield return new WaitForSeconds(0.2f);
            hpBar.GetComponent<TweenColor>().PlayReverse();
            blHPeffect = false;
        }
    }

    float x1;
    float y1;
    float x2;
    float y2;

    void Update()
    {
        // Above speed 10, a force of 0.9 × velocity pushes against the motion as a soft speed cap.
        if (GetComponent<Rigidbody2D>().velocity.magnitude > 10.0f)
        {
            GetComponent<Rigidbody2D>().AddForce(-GetComponent<Rigidbody2D>().velocity * 0.9f);
        }

        // Each drift component shrinks by 1/500 per frame between refreshes, so the push fades
        // instead of stopping abruptly.
        x1 -= x1 / 500.0f;
        y1 -= y1 / 500.0f;
        x2 -= x2 / 500.0f;
        y2 -= y2 / 500.0f;
        Vector2 v2 = new Vector2(x1 + x2, y1 + y2);
        // Drift force is scaled by 1 + 0.1 × (BossIndex + 1), e.g. 1.3 for index 2.
        GetComponent<Rigidbody2D>().AddForce(v2 * (1 + 0.1f * (DG_Main._instance.BossIndex + 1)));
    }

    /// <summary>
    /// CrtMove1 and CrtMove2 start each other in turn, refreshing one of the two random components
    /// every 0.5 s.
    /// </summary>
    IEnumerator CrtMove1()
    {
        x1 = Random.Range(-0.02f, 0.02f);
        y1 = Random.Range(-0.02f, 0.02f);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("CrtMove2");
    }
    IEnumerator CrtMove2()
    {
        x2 = Random.Range(-0.02f, 0.02f);
        y2 = Random.Range(-0.02f, 0.02f);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("CrtMove1");
    }

    void SetPooling()
    {
        for (int i = 0; i < 5; i++)
        {
            GameObject GO = GameObject.Instantiate(efDamage);

            GO.transform.parent = this.transform;

            // Labels rise from y 120 to 180 in red when their tween plays.
            GO.GetComponent<TweenPosition>().from = new Vector3(0f, 120f, 0f);
            GO.GetComponent<TweenPosition>().to = new Vector3(0f, 180f, 0f);
            GO.GetComponent<UILabel>().color = new Color(1.0f, 0.0f, 0.0f);

            GO.transform.localScale = Vector3.one;

            GO.SetActive(false);

            //풀리스트에 대기 상태로 추가
            poolList.Add(GO);
        }
    }

    /// <summary>
    /// 비활성화된 오브젝트 반환 요청. 거의 다 사용중이면 자동 생성.
    /// </summary>
    GameObject GetPooling()
    {
        for (int i = 0; i < poolList.Count; i++)
        {
            // Returns the first hidden label; taking the last one in the list adds five more
            // first.
            if (poolList[i].activeInHierarchy == false)
            {
                //풀에 없는 오브젝트 요청시 추가생성
                if (i == poolList.Count - 1)
                    SetPooling();
                return poolList[i];
            }
        }
        // Null only when every label in the list is active.
        return null;
    }

    void DamageEffect(int damage)
    {
        GameObject GO = GetPooling();
        //null아니면 실행
        if (GO != null)
        {
            GO.GetComponent<UILabel>().fontSize = 70;
            GO.GetComponent<UILabel>().text = damage.ToString();

            GO.SetActive(true);

            // The shown label leaves the list, so it is not handed out again and the list regrows
            // from fresh batches.
            poolList.Remove(GO);
        }
        else
            return;
    }
}
