// Stand-in for Unity's engine core (UnityEngine): objects, components, transforms, behaviours and
// coroutines, driven by the player loop in Engine.cs. Only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    /// <summary>
    /// The type argument is ignored. Unlike Unity, adding a component marked with this attribute
    /// never adds the required component.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)] public class RequireComponent : Attribute { public RequireComponent(Type t) { } }

    public class Object
    {
        static int siguienteId = 1;
        internal bool destruido;
        internal int id = NuevoId();
        internal static int NuevoId() { return siguienteId++; }
        string nombre = "";
        public virtual string name { get { return nombre; } set { nombre = value; } }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destruido); }
        public override int GetHashCode() { return id; }
        static bool Nulo(Object o) { return ReferenceEquals(o, null) || o.destruido; }
        public static bool operator ==(Object a, Object b)
        {
            if (Nulo(a) || Nulo(b)) return Nulo(a) && Nulo(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Nulo(o); }

        public static void Destroy(Object o) { Destroy(o, 0f); }
        public static void Destroy(Object o, float t)
        {
            if (Nulo(o)) return;
            Engine.destrucciones.Add(new KeyValuePair<float, Object>(Time.time + t, o));
        }
        public static void DestroyObject(Object o) { Destroy(o); }
        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            // Unity keeps only a root GameObject and warns when given anything else. This stub
            // instead marks the root of whatever object is passed, so the whole hierarchy above it
            // survives scene loads.
            if (go != null) go.transform.root.gameObject.persistente = true;
        }

        public static Object Instantiate(Object original) { return Engine.Clonar(original, null, null); }
        public static Object Instantiate(Object original, Vector3 posicion, Quaternion rotacion) { return Engine.Clonar(original, posicion, rotacion); }
        /// <summary>
        /// The copy already gets Awake and OnEnable inside Clonar, before it is placed under padre.
        /// They therefore run with no parent, and even when padre is inactive, whereas Unity
        /// parents the copy first.
        /// </summary>
        public static Object Instantiate(Object original, Transform padre)
        {
            Object copia = Engine.Clonar(original, null, null);
            GameObject go = copia as GameObject ?? (copia as Component)?.gameObject;
            go.transform.SetParent(padre, false);
            return copia;
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clonar(original, null, null); }
        public static T Instantiate<T>(T original, Vector3 posicion, Quaternion rotacion) where T : Object { return (T)Engine.Clonar(original, posicion, rotacion); }
    }

    public class GameObject : Object
    {
        internal List<Component> componentes = new List<Component>();
        internal bool activo = true;
        internal bool persistente;
        internal bool plantilla;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string nombre)
        {
            name = nombre;
            plantilla = Engine.construyendoPlantilla > 0;
            // Every GameObject gets a RectTransform, while Unity gives objects outside UI a plain
            // Transform, so here a cast to RectTransform never fails.
            transform = new RectTransform();
            transform.gameObject = this;
            componentes.Add(transform);
            if (!plantilla) Engine.objetos.Add(this);
        }
        public GameObject(string nombre, params Type[] tipos) : this(nombre)
        {
            foreach (Type t in tipos) AddComponent(t);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activo; } }
        public bool activeInHierarchy
        {
            get { return activo && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool valor)
        {
            if (valor == activo) return;
            bool antes = activeInHierarchy;
            activo = valor;
            if (antes != activeInHierarchy) Engine.CambioActivacion(this, !antes);
        }

        public bool CompareTag(string t) { return tag == t; }

        public Component AddComponent(Type tipo)
        {
            if (tipo == typeof(Transform) || tipo == typeof(RectTransform)) return transform;
            Component c = (Component)Activator.CreateInstance(tipo);
            c.gameObject = this;
            componentes.Add(c);
            Engine.ComponenteAnadido(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>
        /// When no component of the type exists, Unity returns null. Here a concrete engine
        /// component type is instead added on the spot.
        /// </summary>
        public Component GetComponent(Type tipo)
        {
            foreach (Component c in componentes)
                if (!c.destruido && tipo.IsInstanceOfType(c)) return c;
            // Sin escena: un componente del motor que la escena tendría se crea al pedirlo.
            if (Engine.EsDelMotor(tipo) && !tipo.IsAbstract && !destruido) return AddComponent(tipo);
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public bool TryGetComponent<T>(out T componente)
        {
            componente = componentes.OfType<T>().FirstOrDefault(c => !((Object)(object)c).destruido);
            return componente != null;
        }
        public T[] GetComponents<T>() { return componentes.OfType<T>().Where(c => !((Object)(object)c).destruido).ToArray(); }
        /// <summary>
        /// Unity's parameterless GetComponentInChildren and GetComponentsInChildren skip inactive
        /// GameObjects. These versions also search inactive objects and disabled behaviours.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            foreach (Component c in componentes) if (!c.destruido && c is T t) return t;
            foreach (Transform h in transform.hijos)
            {
                T r = h.gameObject.GetComponentInChildren<T>();
                if (r != null) return r;
            }
            return default(T);
        }
        public T[] GetComponentsInChildren<T>()
        {
            List<T> lista = new List<T>();
            Recoger(lista);
            return lista.ToArray();
        }
        void Recoger<T>(List<T> lista)
        {
            foreach (Component c in componentes) if (!c.destruido && c is T t) lista.Add(t);
            foreach (Transform h in transform.hijos) h.gameObject.Recoger(lista);
        }

        public static GameObject Find(string nombre)
        {
            foreach (GameObject go in Engine.objetos)
                if (!go.destruido && go.activeInHierarchy && go.name == nombre) return go;
            return null;
        }
    }

    public class Component : Object
    {
        GameObject go;
        public GameObject gameObject { get { return go; } internal set { go = value; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type t) { return go.GetComponent(t); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public bool CompareTag(string t) { return go.tag == t; }
    }

    public class Behaviour : Component
    {
        bool habilitado = true;
        public bool enabled
        {
            get { return habilitado; }
            set
            {
                if (habilitado == value) return;
                habilitado = value;
                if (gameObject != null && gameObject.activeInHierarchy && this is MonoBehaviour m && m.despierto)
                    Engine.Llamar(m, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return habilitado && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool despierto, iniciado;
        internal List<Coroutine> corrutinas = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator rutina)
        {
            Coroutine c = new Coroutine(this, rutina);
            corrutinas.Add(c);
            c.Avanzar();
            return c;
        }
        public Coroutine StartCoroutine(string metodo)
        {
            MethodInfo m = GetType().GetMethod(metodo, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }
        public void StopCoroutine(Coroutine c) { if (c != null) c.Parar(); }
        public void StopCoroutine(IEnumerator rutina)
        {
            foreach (Coroutine c in corrutinas.ToList()) if (c.Contiene(rutina)) c.Parar();
        }
        public void StopAllCoroutines() { foreach (Coroutine c in corrutinas.ToList()) c.Parar(); }

        /// <summary>
        /// This is built on a coroutine, so StopAllCoroutines, or stopping the returned coroutine,
        /// also cancels it; in Unity those calls leave a pending Invoke alone.
        /// </summary>
        public void Invoke(string metodo, float segundos)
        {
            StartCoroutine(Diferir(metodo, segundos));
        }
        IEnumerator Diferir(string metodo, float segundos)
        {
            yield return new WaitForSeconds(segundos);
            Engine.Llamar(this, metodo);
        }
        public static void print(object o) { Debug.Log(o); }
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float segundos;
        public WaitForSeconds(float s) { segundos = s; }
    }
    public class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour dueno;
        readonly Stack<IEnumerator> pila = new Stack<IEnumerator>();
        object espera;
        float hasta;
        internal bool terminada;

        internal Coroutine(MonoBehaviour m, IEnumerator rutina) { dueno = m; pila.Push(rutina); }
        internal bool Contiene(IEnumerator r) { return pila.Contains(r); }
        internal void Parar() { terminada = true; pila.Clear(); dueno.corrutinas.Remove(this); }

        bool Lista()
        {
            switch (espera)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= hasta;
                case Coroutine c: return c.terminada;
                case WWW w: return w.isDone;
                case CustomYieldInstruction y: return !y.keepWaiting;
                default: return true;
            }
        }

        // Reanuda la corrutina si lo que espera ya ocurrió (lo llama el bucle una vez por fotograma).
        internal void Avanzar()
        {
            if (terminada || !Lista()) return;
            espera = null;
            while (pila.Count > 0 && !terminada)
            {
                IEnumerator actual = pila.Peek();
                bool sigue = actual.MoveNext();
                if (terminada) return;
                if (!sigue)
                {
                    pila.Pop();
                    continue;
                }
                object y = actual.Current;
                if (y is IEnumerator anidada) { pila.Push(anidada); continue; }
                espera = y;
                if (y is WaitForSeconds w) hasta = Time.time + w.segundos;
                // Only null and WaitForSeconds pause the coroutine. WaitForEndOfFrame and any
                // other yielded object that is already ready resume at once within the same call,
                // whereas Unity waits for the end of the frame or for the next frame.
                if (!Lista() || y == null || y is WaitForSeconds) return;
            }
            if (!terminada) Parar();
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform padre;
        internal List<Transform> hijos = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return padre; } set { SetParent(value); } }
        public Transform root { get { return padre == null ? this : padre.root; } }
        public int childCount { get { return hijos.Count; } }
        public IEnumerator GetEnumerator() { return hijos.ToList().GetEnumerator(); }

        public Vector3 lossyScale
        {
            get { return padre == null ? localScale : Vector3.Scale(padre.lossyScale, localScale); }
        }
        public Quaternion rotation
        {
            get { return padre == null ? localRotation : padre.rotation * localRotation; }
            set { localRotation = padre == null ? value : Quaternion.Inverse(padre.rotation) * value; }
        }
        public Vector3 position
        {
            get { return padre == null ? localPosition : padre.TransformPoint(localPosition); }
            set { localPosition = padre == null ? value : padre.InverseTransformPoint(value); }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : l.x / s.x, s.y == 0 ? 0 : l.y / s.y, s.z == 0 ? 0 : l.z / s.z);
        }

        public void Rotate(Vector3 euler) { localRotation = localRotation * Quaternion.Euler(euler); }
        public void Rotate(Vector3 eje, float angulo) { localRotation = localRotation * Quaternion.AngleAxis(angulo, eje); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool mantenerMundo)
        {
            Vector3 pos = position; Quaternion rot = rotation; Vector3 esc = lossyScale;
            bool antes = gameObject.activeInHierarchy;
            if (padre != null) padre.hijos.Remove(this);
            padre = p;
            if (p != null) p.hijos.Add(this);
            if (mantenerMundo)
            {
                position = pos; rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(ps.x == 0 ? esc.x : esc.x / ps.x, ps.y == 0 ? esc.y : esc.y / ps.y, ps.z == 0 ? esc.z : esc.z / ps.z);
            }
            if (antes != gameObject.activeInHierarchy) Engine.CambioActivacion(gameObject, !antes);
        }

        // Sin escena: un hijo que falta se crea al buscarlo, con el mismo camino.
        public Transform Find(string camino)
        {
            // Unity returns null when the path matches no child. Here each missing step is created
            // as a new child, and it is a template object when this one is.
            Transform t = this;
            foreach (string parte in camino.Split('/'))
            {
                Transform h = t.hijos.FirstOrDefault(x => !x.destruido && x.gameObject.name == parte);
                if (h == null)
                {
                    Engine.construyendoPlantilla += gameObject.plantilla ? 1 : 0;
                    GameObject nuevo = new GameObject(parte);
                    Engine.construyendoPlantilla -= gameObject.plantilla ? 1 : 0;
                    nuevo.transform.SetParent(t, false);
                    h = nuevo.transform;
                }
                t = h;
            }
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Rect rect = new Rect(-50f, -50f, 100f, 100f);
    }
}
