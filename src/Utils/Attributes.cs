/*
 * Declares two marker attributes, Input and Output, with no members.
 */
using System;

namespace Brabevik.FunFlows.Utils {
    public class InputAttribute : Attribute {
    }

    public class OutputAttribute : Attribute {
    }
}
