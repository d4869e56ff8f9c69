/*
 * Distinguishes heatmap and table file contents.
 */
namespace Lorlemex.Signature.Import;

enum FileContentsFormat {
  Heatmap,
  Table
}
