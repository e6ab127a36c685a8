using System;

namespace JetBrains.Annotations
{
   /// <summary>
   /// Indicates that the value of the marked element could never be <c>null</c>.
   /// <example><code>
   /// [NotNull] object Foo() {
   ///   return null; // Warning: Possible 'null' assignment
   /// }
   /// </code></example>
   /// </summary>
   [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
      AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface |
      AttributeTargets.GenericParameter | AttributeTargets.Class)]
   public sealed class NotNullAttribute : Attribute
   {
   }


   /// <summary>
   /// An entity marked with this attribute is expected to be a collection or an array of not nullable items,
   /// or an <see cref="System.Collections.Generic.IEnumerable{T}"/> of not nullable items.
   /// </summary>
   [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
      AttributeTargets.Delegate | AttributeTargets.Field)]
   public sealed class ItemNotNullAttribute : Attribute
   {
   }


   /// <summary>
   /// Indicates that the value of the marked element could be <c>null</c> sometimes, so a check
   /// for <c>null</c> is needed before use.
   /// </summary>
   [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
      AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Class |
      AttributeTargets.Interface | AttributeTargets.GenericParameter)]
   public sealed class CanBeNullAttribute : Attribute
   {
   }


   /// <summary>
   /// An entity marked with this attribute is expected to be a collection, an array or a task
   /// whose items or result may be <c>null</c>.
   /// </summary>
   [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
      AttributeTargets.Delegate | AttributeTargets.Field)]
   public sealed class ItemCanBeNullAttribute : Attribute
   {
   }


   /// <summary>
   /// Marks a publicly available API that stays in use even where nothing in the code base
   /// calls it.
   /// </summary>
   [AttributeUsage(AttributeTargets.All, Inherited = false)]
   public sealed class PublicAPIAttribute : Attribute
   {
   }


   /// <summary>
   /// Marks a parameter that receives the name of one of the caller's parameters.
   /// </summary>
   [AttributeUsage(AttributeTargets.Parameter)]
   public sealed class InvokerParameterNameAttribute : Attribute
   {
   }


   /// <summary>
   /// Describes dependency between method input and output.
   ///
   /// <para>Function Definition Table syntax:</para>
   ///
   /// <list>
   /// <item>FDT      ::= FDTRow [;FDTRow]*</item>
   /// <item>FDTRow   ::= Input =&gt; Output | Output &lt;= Input</item>
   /// <item>Input    ::= ParameterName: Value [, Input]*</item>
   /// <item>Output   ::= [ParameterName: Value]* {halt|stop|void|nothing|Value}</item>
   /// <item>Value    ::= true | false | null | notnull | canbenull</item>
   /// </list>
   ///
   /// If method has single input parameter, it's name could be omitted.<br/>
   ///
   /// <para>Using <c>halt</c> (or <c>void</c>/<c>nothing</c>, which is the same)
   /// for method output means that the method doesn't return normally (throws or terminates the process).</para>
   ///
   /// <para>Value <c>canbenull</c> is only applicable for output parameters.</para>
   ///
   /// <para>You can use multiple [ContractAnnotation] for each FDT row, or use single attribute
   /// with rows separated by semicolon. There is no notion of order rows, all rows are checked
   /// for applicability and applied per each program state tracked by R# analysis.</para>
   ///
   /// <example><code>
   /// [ContractAnnotation("=> halt")]
   /// public void TerminationMethod()
   ///
   /// [ContractAnnotation("halt &lt;= condition: false")]
   /// public void Assert(bool condition, string text) // regular assertion method
   ///
   /// [ContractAnnotation("s:null => true")]
   /// public bool IsNullOrEmpty(string s) // string.IsNullOrEmpty()
   ///
   /// [ContractAnnotation("null => null; notnull => notnull")]
   /// public object Transform(object data) // object.ToString()
   ///
   /// [ContractAnnotation("=> true, result: notnull; => false, result: null")]
   /// public bool TryParse(string s, out Person result)
   /// </code></example>
   /// </summary>
   [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = true)]
   public sealed class ContractAnnotationAttribute : Attribute
   {
      /// <summary>
      /// The contract text is kept only so the attribute carries it; nothing in this class ever
      /// reads it back.
      /// </summary>
      private string _contract;

      /// <summary>
      /// Utilized by R# code analysis to provide precise information about method's execution contract.
      /// </summary>
      /// <param name="contract">Method's contract.</param>
      public ContractAnnotationAttribute([NotNull] string contract)
         : this(contract, false)
      {
      }

      /// <summary>
      /// Defaults to false when the one-argument constructor is used, since that constructor passes
      /// false through.
      /// </summary>
      bool _forceFullStates;

      /// <summary>
      /// Utilized by R# code analysis to provide precise information about method's execution contract.
      /// <para>Allows to set <see cref="ForceFullStates"/> property inline.</para>
      /// </summary>
      /// <param name="contract">Method's contract.</param>
      /// <param name="forceFullStates">
      /// Indicates whether R# code analysis should analyze all possible method states in a precise way.
      /// <para>Allows to set <see cref="ForceFullStates"/> property inline.</para>
      /// </param>
      public ContractAnnotationAttribute([NotNull] string contract, bool forceFullStates)
      {
         // The setter is private, so the contract can be set only through a constructor and stays
         // fixed after construction.
         Contract = contract;
         // When true, the analysis is asked to check every possible method state in a precise way
         // rather than a simplified one.
         ForceFullStates = forceFullStates;
      }

      /// <summary>
      /// The contract passed in is expected to be non-null; no runtime check enforces this.
      /// </summary>
      [NotNull]
      private string Contract
      {
         set => _contract = value;
      }

      /// <summary>
      /// This property has only a setter, so the value can be assigned here but never read through
      /// the property.
      /// </summary>
      private bool ForceFullStates
      {
         set => _forceFullStates = value;
      }
   }


   /// <summary>
   /// Indicates that the marked symbol is implicitly used.<br/>
   /// Typically, this includes symbols instantiated via reflection.<br/>
   /// </summary>
   [AttributeUsage(AttributeTargets.All)]
   public sealed class UsedImplicitlyAttribute : Attribute
   {
      /// <summary>
      /// These flags are stored when the attribute is built and are never read inside this class.
      /// </summary>
      ImplicitUseKindFlags _useKindFlags;
      ImplicitUseTargetFlags _targetFlags;

      /// <summary>
      /// Use <see cref="UsedImplicitlyAttribute"/> with default parameters.
      /// </summary>
      public UsedImplicitlyAttribute() : this(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.Default)
      {
      }

      /// <summary>
      /// Use <see cref="UsedImplicitlyAttribute"/> with appropriate parameters.
      /// </summary>
      /// <param name="targetFlags">Use targets.</param>
      public UsedImplicitlyAttribute(ImplicitUseTargetFlags targetFlags) : this(ImplicitUseKindFlags.Default, targetFlags)
      {
      }

      /// <summary>
      /// Use <see cref="UsedImplicitlyAttribute"/> with appropriate parameters.
      /// </summary>
      /// <param name="useKindFlags">Use kinds.</param>
      /// <param name="targetFlags">Use targets.</param>
      public UsedImplicitlyAttribute(ImplicitUseKindFlags useKindFlags, ImplicitUseTargetFlags targetFlags)
      {
         // The parameterless constructor and the one taking only target flags both end here, each
         // using Default for the flags it omits.
         UseKindFlags = useKindFlags;
         TargetFlags = targetFlags;
      }

      /// <summary>
      /// This property has only a private setter, so the flags are fixed once the constructor has
      /// run.
      /// </summary>
      private ImplicitUseKindFlags UseKindFlags
      {
         set => _useKindFlags = value;
      }

      private ImplicitUseTargetFlags TargetFlags
      {
         set => _targetFlags = value;
      }
   }


   /// <summary>
   /// A parameter annotated with <see cref="InstantHandleAttribute"/> is handled within a context of one synchronous method call.
   ///
   /// <example><code>
   /// void Foo(Action&lt;string&gt; action)
   /// {
   ///   Async(() => action()); // Warning: Closure on 'action' captured
   /// }
   ///
   /// void Foo([InstantHandle] Action&lt;string&gt; action) => Async(() => action());
   /// </code></example>
   /// </summary>
   [AttributeUsage(AttributeTargets.Parameter)]
   public sealed class InstantHandleAttribute : Attribute
   {
   }


   /// <summary>
   /// Indicates that the marked method doesn't have side effects.
   /// This means that the method result has no use case unless it is used somewhere.
   /// </summary>
   [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
   public sealed class PureAttribute : Attribute
   {
   }


   /// <summary>
   /// Indicates that the return value of the marked method should be used by the caller.
   /// </summary>
   [AttributeUsage(AttributeTargets.Method)]
   public sealed class MustUseReturnValueAttribute : Attribute
   {
   }


   /// <summary>
   /// Indicates that the marked method is an assertion method,
   /// i.e. it halts the control flow if one of the conditions is satisfied.
   /// To set the condition, mark one of the parameters with <see cref="AssertionConditionAttribute"/> attribute.
   /// </summary>
   [AttributeUsage(AttributeTargets.Method)]
   public sealed class AssertionMethodAttribute : Attribute
   {
   }


   /// <summary>
   /// Indicates the condition parameter of the assertion method.
   /// The method itself should be marked by <see cref="AssertionMethodAttribute"/> attribute.<br/>
   /// The mandatory argument of the attribute is the assertion type.
   /// </summary>
   [AttributeUsage(AttributeTargets.Parameter)]
   public sealed class AssertionConditionAttribute : Attribute
   {
      /// <summary>
      /// The condition type is stored when the attribute is built and is never read inside this
      /// class.
      /// </summary>
      AssertionConditionType _conditionType;

      /// <summary>
      /// Initializes new instance of <see cref="AssertionConditionAttribute"/>
      /// </summary>
      /// <param name="conditionType">Specifies condition type</param>
      public AssertionConditionAttribute(AssertionConditionType conditionType)
      {
         // The value passed in says which argument value makes the marked assertion method halt.
         ConditionType = conditionType;
      }

      private AssertionConditionType ConditionType
      {
         set => _conditionType = value;
      }
   }
}
