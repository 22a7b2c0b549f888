using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace RenleTra
{
    /// <summary>
    /// Shared helpers: angles and turning in the 2D plane, pointer arrows, HP bars, visibility,
    /// and fades of sprites, UI images and music. Angles follow the game's rule: degrees, with
    /// atan2 of the direction plus the given offset.
    /// </summary>
    public static class CommonFuncs
    {
        //---------------- angles and turning ----------------

        public static float GetAngleToPos(Vector3 from, Vector3 to, bool toIsScreenPos = false, float offset = 90f)
        {
            if (toIsScreenPos)
                from = Camera.main.WorldToScreenPoint(from);
            return Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg + offset;
        }

        /// <summary>Angle of pos around center, from +Y turning towards +X.</summary>
        public static float GetAngle2D(Vector3 center, Vector3 pos)
        {
            return Mathf.Atan2(pos.x - center.x, pos.y - center.y) * Mathf.Rad2Deg;
        }

        /// <summary>Signed angle from dirA to dirB seen around axis (positive counter-clockwise).</summary>
        public static float AngleAroundAxis(Vector3 dirA, Vector3 dirB, Vector3 axis)
        {
            dirA = dirA - Vector3.Project(dirA, axis);
            dirB = dirB - Vector3.Project(dirB, axis);
            float angle = Vector3.Angle(dirA, dirB);
            return Vector3.Dot(axis, Vector3.Cross(dirA, dirB)) < 0 ? -angle : angle;
        }

        public static Vector3 ClampMagnitude(Vector3 v, float maxLength)
        {
            return v.magnitude > maxLength ? v.normalized * maxLength : v;
        }

        /// <summary>Turns tr's +X (plus offset degrees) towards pos, turnSpeed a second.</summary>
        public static void LookAt(Transform tr, Vector3 pos, float turnSpeed, float offset)
        {
            float angle = GetAngleToPos(tr.position, pos, false, offset);
            tr.rotation = Quaternion.Slerp(tr.rotation, Quaternion.Euler(0f, 0f, angle), turnSpeed * Time.deltaTime);
        }

        public static void SlerpLookAt2D(GameObject go, Vector3 pos, float damping)
        {
            LookAt(go.transform, pos, damping, 0f);
        }

        /// <summary>Mirrors the sprite on X (on Y when vertical) and returns the new facing.</summary>
        public static bool Flip(bool facingRight, GameObject sprite, bool vertical)
        {
            Vector3 scale = sprite.transform.localScale;
            if (vertical)
                scale.y = -scale.y;
            else
                scale.x = -scale.x;
            sprite.transform.localScale = scale;
            return !facingRight;
        }

        //---------------- arrows and markers ----------------

        /// <summary>
        /// Puts the arrow dist from the hero on the line to the target, turned to point at it.
        /// </summary>
        public static void DrawArrow(Transform arrow, Transform hero, Transform target, float dist)
        {
            Vector3 from = hero.position;
            from.z = 0f;
            Vector3 dir = target.position - from;
            dir.z = 0f;
            arrow.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90f);
            arrow.position = from + dir.normalized * dist;
        }

        /// <summary>
        /// DrawArrow, and the hero's distance to the target in distText, textDist nearer the hero
        /// than the arrow.
        /// </summary>
        public static void DrawArrowAndText(Transform arrow, Transform hero, Transform target, float dist, Text distText, string prefix = "", float textDist = 1f)
        {
            DrawArrow(arrow, hero, target, dist);
            if (distText == null)
                return;
            Vector3 dir = target.position - hero.position;
            dir.z = 0f;
            distText.text = (prefix + " " + dir.magnitude.ToString("F0") + " m").TrimStart();
            Vector3 textPos = hero.position + dir.normalized * (dist - textDist);
            distText.transform.position = Camera.main.WorldToScreenPoint(textPos);
        }

        /// <summary>
        /// A marker around the hero pointing at the target (image turned by angleOffset), with the
        /// distance formatted by fmt beside it; both hidden once the hero is within minDist.
        /// </summary>
        public static void DrawMarker(GameObject hero, GameObject target, Text txt, GameObject image, string fmt, float minDist, float textDist, bool showText, float angleOffset)
        {
            Vector3 dir = target.transform.position - hero.transform.position;
            dir.z = 0f;
            float dist = dir.magnitude;
            bool show = dist > minDist;
            ShowObject(image, show);
            ShowObject(txt.gameObject, show && showText);
            if (!show)
                return;
            Vector3 pos = hero.transform.position + dir.normalized * textDist;
            image.transform.position = pos;
            image.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - angleOffset);
            txt.text = string.Format(fmt, dist);
            txt.transform.position = Camera.main.WorldToScreenPoint(pos);
        }

        //---------------- objects, bars, visibility ----------------

        public static void ShowObject(GameObject go, bool show)
        {
            if (go.activeSelf != show)
                go.SetActive(show);
        }

        /// <summary>Fills the bar cur of max and places it on screen height units above the actor.</summary>
        public static void SetActorHPBarValues(Slider bar, Vector3 actorPos, float cur, float max, float height)
        {
            bar.maxValue = max;
            bar.value = cur;
            bar.transform.position = Camera.main.WorldToScreenPoint(actorPos + Vector3.up * height);
        }

        /// <summary>True when the point is on the main camera's screen.</summary>
        public static bool IsVisibled(Transform tr)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(tr.position);
            return p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;
        }

        public static void DebugRay(Vector3 start, Vector3 dir, Color color)
        {
            Debug.DrawRay(start, dir, color);
        }

        public static Color GetSpriteColor(GameObject go)
        {
            return go.GetComponent<SpriteRenderer>().color;
        }

        /// <summary>Tints every sprite under go; a missing object is skipped.</summary>
        public static void SetSpriteColor(GameObject go, Color color)
        {
            if (go == null)
                return;
            foreach (SpriteRenderer sr in go.GetComponentsInChildren<SpriteRenderer>())
                sr.color = color;
        }

        //---------------- fades ----------------

        /// <summary>Every sprite under go goes from one colour to the other over duration.</summary>
        public static IEnumerator FadeInOutSpritesColor(GameObject go, Color from, Color to, float duration)
        {
            SpriteRenderer[] srs = go.GetComponentsInChildren<SpriteRenderer>();
            for (float t = 0; t < duration; t += Time.deltaTime)
            {
                foreach (SpriteRenderer sr in srs)
                    if (sr != null) sr.color = Color.Lerp(from, to, t / duration);
                yield return null;
            }
            foreach (SpriteRenderer sr in srs)
                if (sr != null) sr.color = to;
        }

        public static IEnumerator FadeOutSpriteRender(GameObject go, float time)
        {
            return FadeSprites(go, 1f, 0f, time);
        }

        public static IEnumerator FadeInSpriteRender(GameObject go, float time)
        {
            return FadeSprites(go, 0f, 1f, time);
        }

        static IEnumerator FadeSprites(GameObject go, float from, float to, float time)
        {
            SpriteRenderer[] srs = go.GetComponentsInChildren<SpriteRenderer>();
            for (float t = 0; t < time; t += Time.deltaTime)
            {
                foreach (SpriteRenderer sr in srs)
                    sr.color = WithAlpha(sr.color, Mathf.Lerp(from, to, t / time));
                yield return null;
            }
            foreach (SpriteRenderer sr in srs)
                sr.color = WithAlpha(sr.color, to);
        }

        /// <summary>The UI graphic on go goes from one alpha to the other over time.</summary>
        public static IEnumerator FadeInOutRender(GameObject go, float time, float from, float to)
        {
            return FadeGraphic(go.GetComponent<Graphic>(), from, to, time);
        }

        /// <summary>Shows the image and raises its alpha from 0 to 1.</summary>
        public static IEnumerator FadeInImage(Image image, float time)
        {
            image.gameObject.SetActive(true);
            return FadeGraphic(image, 0f, 1f, time);
        }

        public static IEnumerator FadeOutImage(Image image, float time)
        {
            return FadeGraphic(image, 1f, 0f, time);
        }

        /// <summary>
        /// Sets the image's alpha to from, then fades it to to over time (real time). An inactive
        /// image, or no time, gets the end alpha at once.
        /// </summary>
        public static void CrossFadeAlphaImages(Image image, float from, float to, float time)
        {
            image.color = WithAlpha(image.color, from);
            if (time <= 0f || !image.gameObject.activeInHierarchy)
                image.color = WithAlpha(image.color, to);
            else
                image.StartCoroutine(FadeGraphic(image, from, to, time));
        }

        static IEnumerator FadeGraphic(Graphic g, float from, float to, float time)
        {
            for (float t = 0; t < time; t += Time.unscaledDeltaTime)
            {
                g.color = WithAlpha(g.color, Mathf.Lerp(from, to, t / time));
                yield return null;
            }
            g.color = WithAlpha(g.color, to);
        }

        /// <summary>Raises the source's volume from 0 to maxVolume over time (real time).</summary>
        public static IEnumerator FadeInMusic(AudioSource source, float maxVolume, float time)
        {
            return FadeVolume(source, 0f, maxVolume, time, false);
        }

        public static IEnumerator FadeInMusic(AudioSource source, float time)
        {
            return FadeVolume(source, 0f, 1f, time, false);
        }

        /// <summary>Lowers the volume from startVolume to 0 over time, then stops the source.</summary>
        public static IEnumerator FadeOutMusic(AudioSource source, float startVolume, float time)
        {
            return FadeVolume(source, startVolume, 0f, time, true);
        }

        public static IEnumerator FadeOutMusic(AudioSource source, float time)
        {
            return FadeVolume(source, source.volume, 0f, time, true);
        }

        static IEnumerator FadeVolume(AudioSource source, float from, float to, float time, bool stopAtEnd)
        {
            for (float t = 0; t < time; t += Time.unscaledDeltaTime)
            {
                source.volume = Mathf.Lerp(from, to, t / time);
                yield return null;
            }
            source.volume = to;
            if (stopAtEnd)
                source.Stop();
        }

        static Color WithAlpha(Color c, float a)
        {
            c.a = a;
            return c;
        }
    }
}
