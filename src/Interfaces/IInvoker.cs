/*
 * Contract for executing the element at a path of names in an application, with a chosen pattern
 * for the last element.
 */
using MenuDigger.Enums;
using MenuDigger.Model;

namespace MenuDigger.Interfaces;

public interface IInvoker
{
    string Name { get; }
    bool ExecuteElement(string aApplicationName, string[] aPath, AdditionalInfo aAdditionalInfo, EPatternType aPatternForLast);
}
