namespace Talvovik.Common.Utils
{
    using System;

    /// <summary>
    /// Represents a tools manager object.
    /// </summary>
    public interface IToolsHandler
    {
        /// <summary>
        /// Occurs when external tool executation requested.
        /// </summary>
        event ToolsHandlerEventHandler<ToolsHandlerEventArgs> ToolExecuteRequested;
        
        /// <summary>
        /// Occurs when tool changed its checked state.
        /// </summary>
        event ToolsHandlerEventHandler<ToolsHandlerEventArgs> ToolCheckedChanged;
        
        /// <summary>
        /// Occurs when tool execution is required.
        /// </summary>
        event ToolsHandlerEventHandler<ToolsHandlerEventArgs> ToolNavigateExternalRequired;

        /// <summary>
        /// Adds a tool.
        /// </summary>
        /// <param name="toolName">Name of the tool.</param>
        void AddTool(String toolName);
        
        /// <summary>
        /// Adds a tool.
        /// </summary>
        /// <param name="toolOperation">The tool operation.</param>
        /// <param name="toolName">Name of the tool.</param>
        /// <param name="toolType">Type of the tool.</param>
        void AddTool(Object toolOperation, String toolName, Type toolType);

        /// <summary>
        /// Adds the tool.
        /// </summary>
        /// <param name="toolOperation">The tool operation.</param>
        /// <param name="toolName">Name of the tool.</param>
        /// <param name="toolType">Type of the tool.</param>
        void AddTool(Object toolOperation, String toolName, Type toolType, Boolean listenOtherTools);

        /// <summary>
        /// Removes the tool.
        /// </summary>
        /// <param name="toolName">Name of the tool.</param>
        void RemoveTool(String toolName);

        /// <summary>
        /// Sets the state of the tool.
        /// </summary>
        /// <param name="toolName">Name of the tool.</param>
        /// <param name="toolState">State of the tool.</param>
        void SetToolState(String toolName, ToolState toolState);

        /// <summary>
        /// Sets the state of the tool.
        /// </summary>
        /// <param name="toolOperation">The tool operation.</param>
        /// <param name="toolState">State of the tool.</param>
        void SetToolState(Object toolOperation, ToolState toolState);
        
        /// <summary>
        /// Sets the active tool by name.
        /// </summary>
        /// <param name="toolName">Name of the tool.</param>
        void SetActiveToolByName(String toolName);
        
        /// <summary>
        /// Gets the name of the active tool.
        /// </summary>
        /// <value>
        /// The name of the active tool.
        /// </value>
        String ActiveToolName { get; }

        /// <summary>
        /// Gets the tools handler pane.
        /// </summary>
        /// <value>
        /// The tools handler pane.
        /// </value>
        IDiagnosticPane ToolsHandlerPane { get; }
    }
}
