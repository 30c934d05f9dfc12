using System;

namespace EditorFactories {
  /// <summary>
  /// Carries the usual three exception constructors. The parameterless one leaves the message to
  /// the SystemException default.
  /// </summary>
  public class ModuleException : SystemException {
    /// <summary>
    /// Initializes a new instance of the <see cref="EditorFactories.ModuleException"/> class.
    /// </summary>
    /// <param name="message">Message.</param>
    public ModuleException(string message) : base(message) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="EditorFactories.ModuleException"/> class.
    /// </summary>
    /// <param name="message">Message.</param>
    /// <param name="innerException">Inner exception.</param>
    public ModuleException(string message, Exception innerException) : base(message, innerException) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="EditorFactories.ModuleException"/> class.
    /// </summary>
    public ModuleException() {
    }
  }

  /// <summary>
  /// A separate type rather than a subclass of ModuleException, so a catch for one of the two never
  /// catches the other. Both derive from SystemException.
  /// </summary>
  public class ModuleConfigException : SystemException {
    /// <summary>
    /// Initializes a new instance of the <see cref="EditorFactories.ModuleConfigException"/> class.
    /// </summary>
    /// <param name="message">Message.</param>
    public ModuleConfigException(string message) : base(message) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="EditorFactories.ModuleConfigException"/> class.
    /// </summary>
    /// <param name="message">Message.</param>
    /// <param name="innerException">Inner exception.</param>
    public ModuleConfigException(string message, Exception innerException) : base(message, innerException) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="EditorFactories.ModuleConfigException"/> class.
    /// </summary>
    public ModuleConfigException() {
    }
  }

  /// <summary>
  /// Also derives directly from SystemException, so only a catch for this type or a base type
  /// catches it.
  /// </summary>
  public class ModuleStateException : SystemException {
    /// <summary>
    /// Initializes a new instance of the <see cref="EditorFactories.ModuleStateException"/> class.
    /// </summary>
    /// <param name="message">Message.</param>
    public ModuleStateException(string message) : base(message) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="EditorFactories.ModuleStateException"/> class.
    /// </summary>
    /// <param name="message">Message.</param>
    /// <param name="innerException">Inner exception.</param>
    public ModuleStateException(string message, Exception innerException) : base(message, innerException) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="EditorFactories.ModuleStateException"/> class.
    /// </summary>
    public ModuleStateException() {
    }
  }
}
