// Stand-in for the Zenject library's container: bindings, constructor and [Inject] member injection, parent lookup.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Zenject
{
    /// <summary>
    /// [Inject] goes only on fields, properties and constructor parameters in this stub, and
    /// InjectAttributeBase has no Source; Zenject also accepts [Inject] on methods and calls them
    /// once the members are injected.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter)]
    public abstract class InjectAttributeBase : Attribute
    {
        public bool Optional { get; set; }
        public object Id { get; set; }
    }

    public class InjectAttribute : InjectAttributeBase { }

    public class InjectOptionalAttribute : InjectAttributeBase
    {
        public InjectOptionalAttribute() { Optional = true; }
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    public class DiContainer
    {
        internal class Binding
        {
            public Type[] contracts;
            public Type concrete;
            public object id;
            public bool single;
            public bool hasInstance;
            public bool made;
            public bool building;
            public object instance;
            public object[] args = new object[0];
        }

        static readonly Dictionary<Type, List<(MemberInfo member, InjectAttributeBase attr)>> s_Members =
            new Dictionary<Type, List<(MemberInfo, InjectAttributeBase)>>();

        readonly List<Binding> m_Bindings = new List<Binding>();
        readonly List<object> m_InjectQueue = new List<object>();
        readonly List<object> m_Disposables = new List<object>();
        bool m_Disposed;

        public DiContainer(DiContainer parent = null) { ParentContainer = parent; }

        public DiContainer ParentContainer { get; }

        // ---------------------------------------------------------------- binding

        Binding Add(Type concrete, IEnumerable<Type> contracts)
        {
            var b = new Binding { concrete = concrete, contracts = contracts.Distinct().ToArray() };
            m_Bindings.Add(b);
            return b;
        }

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>() =>
            new ConcreteIdBinderGeneric<TContract>(Add(typeof(TContract), new[] { typeof(TContract) }));

        public ConcreteIdBinderGeneric<TContract> BindInstance<TContract>(TContract instance) => Bind<TContract>().FromInstance(instance);

        public FromBinderNonGeneric BindInterfacesTo<T>() => new FromBinderNonGeneric(Add(typeof(T), typeof(T).GetInterfaces()));

        public FromBinderNonGeneric BindInterfacesAndSelfTo<T>() =>
            new FromBinderNonGeneric(Add(typeof(T), typeof(T).GetInterfaces().Append(typeof(T))));

        /// <summary>Injects the object's [Inject] members when the context starts (it is not created by the container).</summary>
        public void QueueForInject(object instance) => m_InjectQueue.Add(instance);

        /// <summary>Creates the installer, injects it from this container, then runs its bindings.</summary>
        public void Install<TInstaller>() where TInstaller : InstallerBase
        {
            var installer = (TInstaller)Instantiate(typeof(TInstaller), new object[0]);
            installer.m_Container = this;
            installer.InstallBindings();
        }

        // ---------------------------------------------------------------- resolving

        public T Resolve<T>() => (T)Resolve(typeof(T), null);
        public object Resolve(Type contract, object id = null)
        {
            if (!TryResolve(contract, id, out object value)) throw new ZenjectException("Unable to resolve " + Describe(contract, id));
            return value;
        }

        /// <summary>Looks for a binding of the contract (and id) here, then in the parents.</summary>
        public bool TryResolve(Type contract, object id, out object value)
        {
            if (contract == typeof(DiContainer) && id == null)
            {
                value = this;
                return true;
            }
            for (DiContainer c = this; c != null; c = c.ParentContainer)
            {
                // When several bindings in one container match the contract and id, the first one
                // added is used in this stub, whereas Zenject throws when more than one match is
                // found for a single value.
                Binding b = c.m_Bindings.FirstOrDefault(x => Equals(x.id, id) && Array.IndexOf(x.contracts, contract) >= 0);
                if (b == null) continue;
                value = c.Produce(b);
                return true;
            }
            value = null;
            return false;
        }

        object Produce(Binding b)
        {
            if (b.made) return b.instance;
            object obj;
            if (b.hasInstance) obj = b.instance;
            else
            {
                if (b.building) throw new ZenjectException("Circular dependency while creating " + b.concrete);
                b.building = true;
                try { obj = Instantiate(b.concrete, b.args); }
                finally { b.building = false; }
            }
            if (b.single || b.hasInstance)
            {
                b.instance = obj;
                b.made = true;
            }
            if (obj is IDisposable && Array.IndexOf(b.contracts, typeof(IDisposable)) >= 0) m_Disposables.Add(obj);
            return obj;
        }

        /// <summary>Builds an object through its constructor with the most parameters, then injects its members.</summary>
        internal object Instantiate(Type type, IEnumerable<object> extraArgs)
        {
            if (type.IsAbstract || type.IsInterface) throw new ZenjectException("Cannot instantiate " + type + ": bind it to a concrete type or an instance");
            var args = new List<object>(extraArgs);
            ConstructorInfo[] ctors = type.GetConstructors();
            if (ctors.Length == 0) ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic);
            ConstructorInfo ctor = ctors.OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            object obj;
            if (ctor == null) obj = Activator.CreateInstance(type);
            else
            {
                ParameterInfo[] ps = ctor.GetParameters();
                var values = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                {
                    var attr = ps[i].GetCustomAttribute<InjectAttributeBase>();
                    if (TakeArg(args, ps[i].ParameterType, out values[i])) continue;
                    if (TryResolve(ps[i].ParameterType, attr?.Id, out values[i])) continue;
                    if (!ps[i].HasDefaultValue && attr?.Optional != true)
                        throw new ZenjectException("Unable to resolve " + Describe(ps[i].ParameterType, attr?.Id) + " for the constructor of " + type);
                    values[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
                }
                try { obj = ctor.Invoke(values); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            }
            InjectMembers(obj, args);
            return obj;
        }

        static bool TakeArg(List<object> args, Type type, out object value)
        {
            int index = args.FindIndex(a => a != null && type.IsInstanceOfType(a));
            value = index >= 0 ? args[index] : null;
            if (index >= 0) args.RemoveAt(index);
            return index >= 0;
        }

        // ---------------------------------------------------------------- member injection

        /// <summary>Fills the object's [Inject] fields and properties, its private and inherited ones too.</summary>
        public void Inject(object injectable) => InjectMembers(injectable, new List<object>());

        void InjectMembers(object obj, List<object> args)
        {
            if (obj == null) throw new ZenjectException("Cannot inject a null object");
            foreach (var (member, attr) in MembersOf(obj.GetType()))
            {
                Type type = member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
                if (!TakeArg(args, type, out object value) && !TryResolve(type, attr.Id, out value))
                {
                    if (attr.Optional) continue;
                    throw new ZenjectException("Unable to resolve " + Describe(type, attr.Id) + " while injecting " + obj.GetType() + "." + member.Name);
                }
                if (member is FieldInfo field) field.SetValue(obj, value);
                else ((PropertyInfo)member).SetValue(obj, value);
            }
        }

        static List<(MemberInfo member, InjectAttributeBase attr)> MembersOf(Type type)
        {
            if (s_Members.TryGetValue(type, out var list)) return list;
            list = new List<(MemberInfo, InjectAttributeBase)>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MemberInfo m in t.GetFields(flags).Cast<MemberInfo>().Concat(t.GetProperties(flags).Where(p => p.SetMethod != null)))
                {
                    var attr = m.GetCustomAttribute<InjectAttributeBase>();
                    if (attr != null) list.Add((m, attr));
                }
            }
            s_Members[type] = list;
            return list;
        }

        static string Describe(Type contract, object id) => contract + (id != null ? " with id '" + id + "'" : "");

        // ---------------------------------------------------------------- lifecycle (used by the contexts)

        internal void FlushInjectQueue()
        {
            while (m_InjectQueue.Count > 0)
            {
                object obj = m_InjectQueue[0];
                m_InjectQueue.RemoveAt(0);
                Inject(obj);
            }
        }

        /// <summary>Creates the instances of the IInitializable and IDisposable bindings; returns the initializables in binding order.</summary>
        internal List<IInitializable> ResolveRoots()
        {
            var initializables = new List<IInitializable>();
            foreach (Binding b in m_Bindings.ToArray())
            {
                bool init = Array.IndexOf(b.contracts, typeof(IInitializable)) >= 0;
                if (!init && Array.IndexOf(b.contracts, typeof(IDisposable)) < 0) continue;
                object obj = Produce(b);
                if (init && obj is IInitializable i && !initializables.Contains(i)) initializables.Add(i);
            }
            return initializables;
        }

        /// <summary>Disposes the IDisposable instances of this container's bindings, the last made first.</summary>
        internal void DisposeAll()
        {
            if (m_Disposed) return;
            m_Disposed = true;
            var done = new HashSet<object>(ReferenceEqualityComparer.Instance);
            for (int i = m_Disposables.Count - 1; i >= 0; i--)
            {
                if (!done.Add(m_Disposables[i])) continue;
                try { ((IDisposable)m_Disposables[i]).Dispose(); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); }
            }
        }
    }

    /// <summary>The binder returned by the non-generic bindings.</summary>
    public class FromBinderNonGeneric
    {
        internal readonly DiContainer.Binding m_Binding;

        internal FromBinderNonGeneric(DiContainer.Binding binding) { m_Binding = binding; }

        /// <summary>One instance, shared by all the contracts of this binding.</summary>
        public FromBinderNonGeneric AsSingle()
        {
            m_Binding.single = true;
            return this;
        }

        public FromBinderNonGeneric FromInstance(object instance)
        {
            m_Binding.instance = instance;
            m_Binding.hasInstance = true;
            return this;
        }

        /// <summary>Extra constructor (and member) arguments, matched by type.</summary>
        public FromBinderNonGeneric WithArguments(params object[] args)
        {
            m_Binding.args = args;
            return this;
        }
    }

    /// <summary>The binder returned by Bind&lt;T&gt;() and BindInstance.</summary>
    public class ConcreteIdBinderGeneric<TContract> : FromBinderNonGeneric
    {
        internal ConcreteIdBinderGeneric(DiContainer.Binding binding) : base(binding) { }

        public ConcreteIdBinderGeneric<TContract> WithId(object identifier)
        {
            m_Binding.id = identifier;
            return this;
        }

        public ConcreteIdBinderGeneric<TContract> FromInstance(TContract instance)
        {
            base.FromInstance(instance);
            return this;
        }

        public new ConcreteIdBinderGeneric<TContract> AsSingle()
        {
            base.AsSingle();
            return this;
        }
    }
}
