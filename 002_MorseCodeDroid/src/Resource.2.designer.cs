#pragma warning disable 1591

namespace MorseCode.Droid {
    public partial class Resource {
        
        public class Animation {
            
            // aapt resource value: 0x7f050000
            public const int abc_fade_in = 2130771968;
            
            // aapt resource value: 0x7f050001
            public const int abc_fade_out = 2130771969;
            
            // aapt resource value: 0x7f050002
            public const int abc_grow_fade_in_from_bottom = 2130771970;
            
            // aapt resource value: 0x7f050003
            public const int abc_popup_enter = 2130771971;
            
            // aapt resource value: 0x7f050004
            public const int abc_popup_exit = 2130771972;
            
            // aapt resource value: 0x7f050005
            public const int abc_shrink_fade_out_from_bottom = 2130771973;
            
            // aapt resource value: 0x7f050006
            public const int abc_slide_in_bottom = 2130771974;
            
            // aapt resource value: 0x7f050007
            public const int abc_slide_in_top = 2130771975;
            
            // aapt resource value: 0x7f050008
            public const int abc_slide_out_bottom = 2130771976;
            
            // aapt resource value: 0x7f050009
            public const int abc_slide_out_top = 2130771977;
            
            // aapt resource value: 0x7f05000a
            public const int abc_tooltip_enter = 2130771978;
            
            // aapt resource value: 0x7f05000b
            public const int abc_tooltip_exit = 2130771979;
            
            // aapt resource value: 0x7f05000c
            public const int btn_checkbox_to_checked_box_inner_merged_animation = 2130771980;
            
            // aapt resource value: 0x7f05000d
            public const int btn_checkbox_to_checked_box_outer_merged_animation = 2130771981;
            
            // aapt resource value: 0x7f05000e
            public const int btn_checkbox_to_checked_icon_null_animation = 2130771982;
            
            // aapt resource value: 0x7f05000f
            public const int btn_checkbox_to_unchecked_box_inner_merged_animation = 2130771983;
            
            // aapt resource value: 0x7f050010
            public const int btn_checkbox_to_unchecked_check_path_merged_animation = 2130771984;
            
            // aapt resource value: 0x7f050011
            public const int btn_checkbox_to_unchecked_icon_null_animation = 2130771985;
            
            // aapt resource value: 0x7f050012
            public const int btn_radio_to_off_mtrl_dot_group_animation = 2130771986;
            
            // aapt resource value: 0x7f050013
            public const int btn_radio_to_off_mtrl_ring_outer_animation = 2130771987;
            
            // aapt resource value: 0x7f050014
            public const int btn_radio_to_off_mtrl_ring_outer_path_animation = 2130771988;
            
            // aapt resource value: 0x7f050015
            public const int btn_radio_to_on_mtrl_dot_group_animation = 2130771989;
            
            // aapt resource value: 0x7f050016
            public const int btn_radio_to_on_mtrl_ring_outer_animation = 2130771990;
            
            // aapt resource value: 0x7f050017
            public const int btn_radio_to_on_mtrl_ring_outer_path_animation = 2130771991;
            
            // aapt resource value: 0x7f050018
            public const int design_bottom_sheet_slide_in = 2130771992;
            
            // aapt resource value: 0x7f050019
            public const int design_bottom_sheet_slide_out = 2130771993;
            
            // aapt resource value: 0x7f05001a
            public const int design_snackbar_in = 2130771994;
            
            // aapt resource value: 0x7f05001b
            public const int design_snackbar_out = 2130771995;
            
            // aapt resource value: 0x7f05001c
            public const int EnterFromLeft = 2130771996;
            
            // aapt resource value: 0x7f05001d
            public const int EnterFromRight = 2130771997;
            
            // aapt resource value: 0x7f05001e
            public const int ExitToLeft = 2130771998;
            
            // aapt resource value: 0x7f05001f
            public const int ExitToRight = 2130771999;
            
            // aapt resource value: 0x7f050020
            public const int fragment_fast_out_extra_slow_in = 2130772000;
            
            // aapt resource value: 0x7f050021
            public const int mtrl_bottom_sheet_slide_in = 2130772001;
            
            // aapt resource value: 0x7f050022
            public const int mtrl_bottom_sheet_slide_out = 2130772002;
            
            // aapt resource value: 0x7f050023
            public const int mtrl_card_lowers_interpolator = 2130772003;
            
            // aapt resource value: 0x7f050024
            public const int nav_default_enter_anim = 2130772004;
            
            // aapt resource value: 0x7f050025
            public const int nav_default_exit_anim = 2130772005;
            
            // aapt resource value: 0x7f050026
            public const int nav_default_pop_enter_anim = 2130772006;
            
            // aapt resource value: 0x7f050027
            public const int nav_default_pop_exit_anim = 2130772007;
            
            static Animation() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Animation() {
            }
        }
        
        public class Animator {
            
            // aapt resource value: 0x7f060000
            public const int design_appbar_state_list_animator = 2130837504;
            
            // aapt resource value: 0x7f060001
            public const int design_fab_hide_motion_spec = 2130837505;
            
            // aapt resource value: 0x7f060002
            public const int design_fab_show_motion_spec = 2130837506;
            
            // aapt resource value: 0x7f060003
            public const int fragment_close_enter = 2130837507;
            
            // aapt resource value: 0x7f060004
            public const int fragment_close_exit = 2130837508;
            
            // aapt resource value: 0x7f060005
            public const int fragment_fade_enter = 2130837509;
            
            // aapt resource value: 0x7f060006
            public const int fragment_fade_exit = 2130837510;
            
            // aapt resource value: 0x7f060007
            public const int fragment_open_enter = 2130837511;
            
            // aapt resource value: 0x7f060008
            public const int fragment_open_exit = 2130837512;
            
            // aapt resource value: 0x7f060009
            public const int linear_indeterminate_line1_head_interpolator = 2130837513;
            
            // aapt resource value: 0x7f06000a
            public const int linear_indeterminate_line1_tail_interpolator = 2130837514;
            
            // aapt resource value: 0x7f06000b
            public const int linear_indeterminate_line2_head_interpolator = 2130837515;
            
            // aapt resource value: 0x7f06000c
            public const int linear_indeterminate_line2_tail_interpolator = 2130837516;
            
            // aapt resource value: 0x7f06000d
            public const int mtrl_btn_state_list_anim = 2130837517;
            
            // aapt resource value: 0x7f06000e
            public const int mtrl_btn_unelevated_state_list_anim = 2130837518;
            
            // aapt resource value: 0x7f06000f
            public const int mtrl_card_state_list_anim = 2130837519;
            
            // aapt resource value: 0x7f060010
            public const int mtrl_chip_state_list_anim = 2130837520;
            
            // aapt resource value: 0x7f060011
            public const int mtrl_extended_fab_change_size_collapse_motion_spec = 2130837521;
            
            // aapt resource value: 0x7f060012
            public const int mtrl_extended_fab_change_size_expand_motion_spec = 2130837522;
            
            // aapt resource value: 0x7f060013
            public const int mtrl_extended_fab_hide_motion_spec = 2130837523;
            
            // aapt resource value: 0x7f060014
            public const int mtrl_extended_fab_show_motion_spec = 2130837524;
            
            // aapt resource value: 0x7f060015
            public const int mtrl_extended_fab_state_list_animator = 2130837525;
            
            // aapt resource value: 0x7f060016
            public const int mtrl_fab_hide_motion_spec = 2130837526;
            
            // aapt resource value: 0x7f060017
            public const int mtrl_fab_show_motion_spec = 2130837527;
            
            // aapt resource value: 0x7f060018
            public const int mtrl_fab_transformation_sheet_collapse_spec = 2130837528;
            
            // aapt resource value: 0x7f060019
            public const int mtrl_fab_transformation_sheet_expand_spec = 2130837529;
            
            // aapt resource value: 0x7f06001a
            public const int nav_default_enter_anim = 2130837530;
            
            // aapt resource value: 0x7f06001b
            public const int nav_default_exit_anim = 2130837531;
            
            // aapt resource value: 0x7f06001c
            public const int nav_default_pop_enter_anim = 2130837532;
            
            // aapt resource value: 0x7f06001d
            public const int nav_default_pop_exit_anim = 2130837533;
            
            static Animator() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Animator() {
            }
        }
    }
}
#pragma warning restore 1591
