// Stand-in for MonoMod.RuntimeDetour (Hook, HookGen.HookEndpointManager), which no registry here
// serves. The detours are real, handed on to Lib.Harmony: one Harmony prefix on each detoured
// method runs its hooks, the newest first, each one's orig calling the next and, last, the
// original body.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;
using HarmonyLib;

namespace MonoMod.RuntimeDetour
{
    public class Hook
    {
        private readonly MethodBase from;
        private readonly Delegate to;

        public Hook(MethodBase from, Delegate to)
        {
            this.from = from;
            this.to = to;
        }

        public void Apply() => Detours.Add(from, to);
    }

    internal static class Detours
    {
        private static readonly Harmony harmony = new Harmony("MonoMod.RuntimeDetour stand-in");
        private static readonly Dictionary<MethodBase, List<Delegate>> hooks = new Dictionary<MethodBase, List<Delegate>>();

        // Set just before the original body is called, so that the prefix lets it run once.
        [ThreadStatic]
        private static bool runOriginal;

        internal static void Add(MethodBase method, Delegate hook)
        {
            if (!hooks.TryGetValue(method, out List<Delegate> chain))
            {
                hooks[method] = chain = new List<Delegate>();
                harmony.Patch(method, prefix: new HarmonyMethod(typeof(Detours).GetMethod(nameof(Prefix), BindingFlags.NonPublic | BindingFlags.Static)));
            }
            chain.Add(hook);
        }

        internal static void Remove(MethodBase method, Delegate hook)
        {
            if (hooks.TryGetValue(method, out List<Delegate> chain))
            {
                chain.Remove(hook);
            }
        }

        private static bool Prefix(MethodBase __originalMethod, object __instance, object[] __args)
        {
            List<Delegate> chain = hooks[__originalMethod];
            if (runOriginal || chain.Count == 0)
            {
                runOriginal = false;
                return true;
            }
            Call(__originalMethod, chain.ToArray(), chain.Count - 1, __instance, __args);
            return false;
        }

        private static object Call(MethodBase method, Delegate[] chain, int level, object instance, object[] args)
        {
            try
            {
                if (level < 0)
                {
                    runOriginal = true;
                    return method.Invoke(instance, args);
                }
                object[] target = method.IsStatic ? new object[0] : new[] { instance };
                Delegate orig = Orig(chain[level].Method.GetParameters()[0].ParameterType, values => method.IsStatic
                    ? Call(method, chain, level - 1, null, values)
                    : Call(method, chain, level - 1, values[0], values.Skip(1).ToArray()));
                return chain[level].DynamicInvoke(new object[] { orig }.Concat(target).Concat(args).ToArray());
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        // Makes a delegate of the hook's orig type that hands its arguments on to next.
        private static Delegate Orig(Type origType, Func<object[], object> next)
        {
            MethodInfo invoke = origType.GetMethod("Invoke");
            ParameterExpression[] parameters = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            Expression body = Expression.Invoke(Expression.Constant(next), Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object)))));
            if (invoke.ReturnType != typeof(void))
            {
                body = Expression.Convert(body, invoke.ReturnType);
            }
            return Expression.Lambda(origType, body, parameters).Compile();
        }
    }
}

namespace MonoMod.RuntimeDetour.HookGen
{
    public static class HookEndpointManager
    {
        public static void Add(MethodBase method, Delegate hookDelegate) => Detours.Add(method, hookDelegate);

        /// <summary>Takes out the hook added with an equal delegate.</summary>
        public static void Remove(MethodBase method, Delegate hookDelegate) => Detours.Remove(method, hookDelegate);
    }
}
