/*
 * Chooses whether faces are sent by the terminal (0) or by the platform (1).
 */
using System.ComponentModel.DataAnnotations;

namespace Domain.Enums
{
    public enum FaceScheme
    {
        [Display(Name = "终端发脸")]
        Terminal = 0,
        [Display(Name = "平台发脸")]
        Platform = 1
    }
}
