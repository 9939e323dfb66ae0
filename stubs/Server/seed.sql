-- Stand-in for the app's backend (the server the app calls through ThinItemManager): its
-- reference data, loaded once when the database file is created. No vehicles: the app adds them.

INSERT INTO users (id_user, ten) VALUES (1, 'Người dùng 1');

INSERT INTO loaiphuongtien VALUES (1, 'Xe máy', 'Motorbike'), (2, 'Ô tô', 'Car');

INSERT INTO loaibaoduong (id_loaibaoduong, id_loaiphuongtien, ten_vi, ten_en, sokm_kyhan, sokm_batdau, sokm_ketthuc) VALUES
 (1, 1, 'Thay dầu nhớt', 'Engine oil change', 1500, 0, 1500),
 (2, 1, 'Thay lọc gió', 'Air filter replacement', 8000, 0, 8000),
 (3, 1, 'Thay bugi', 'Spark plug replacement', 8000, 0, 8000),
 (4, 1, 'Thay bố thắng', 'Brake pad replacement', 10000, 0, 10000),
 (5, 1, 'Thay nhông sên dĩa', 'Chain & sprocket kit', 15000, 0, 15000),
 (6, 1, 'Thay lốp xe', 'Tyre replacement', 20000, 0, 20000),
 (7, 1, 'Thay nước mát', 'Coolant replacement', 10000, 0, 10000),
 (8, 1, 'Thay cát bi', 'Bearing replacement', 20000, 0, 20000),
 (9, 2, 'Thay dầu động cơ', 'Engine oil change', 5000, 0, 5000),
 (10, 2, 'Thay lọc dầu', 'Oil filter replacement', 10000, 0, 10000),
 (11, 2, 'Thay lọc gió động cơ', 'Engine air filter', 20000, 0, 20000),
 (12, 2, 'Thay lọc gió điều hòa', 'Cabin air filter', 15000, 0, 15000),
 (13, 2, 'Đảo lốp', 'Tyre rotation', 10000, 0, 10000),
 (14, 2, 'Thay má phanh', 'Brake pad replacement', 40000, 0, 40000),
 (15, 2, 'Thay dầu phanh', 'Brake fluid', 40000, 0, 40000),
 (16, 2, 'Thay nước làm mát', 'Coolant', 40000, 0, 40000),
 (17, 2, 'Thay bugi', 'Spark plugs', 40000, 0, 40000),
 (18, 2, 'Bảo dưỡng tổng quát', 'General service', 20000, 0, 20000);

INSERT INTO loaichitieu (id_loaichitieu, noidung_vi, noidung_en, chi) VALUES
 (1, 'Xăng', 'Petrol', 1),
 (2, 'Dầu diezen', 'Diesel', 1),
 (3, 'Đổ dầu nhớt', 'Engine oil', 1),
 (4, 'Bảo trì - sửa chữa', 'Maintenance & repair', 1),
 (5, 'Sửa chữa lốp xe', 'Tyre repair', 1),
 (6, 'Thay lốp xe', 'Tyre replacement', 1),
 (7, 'Phí đường bộ', 'Road fee', 1),
 (8, 'Phí sửa chữa', 'Repair fee', 1),
 (9, 'Ăn uống', 'Food & drink', 1),
 (10, 'Nạp tiền điện thoại', 'Phone top-up', 1),
 (11, 'Tài chính', 'Finance', 1),
 (12, 'Phí ra vào cảng', 'Port entry fee', 1),
 (13, 'Phí dỡ hàng', 'Unloading fee', 1),
 (14, 'Chở khách', 'Passenger fares', 0),
 (15, 'Chở hàng', 'Freight', 0),
 (16, 'Thu khác', 'Other income', 0);

INSERT INTO tinhthanh VALUES (1, 'Hà Nội'), (2, 'TP. Hồ Chí Minh'), (3, 'Đà Nẵng');

INSERT INTO quanhuyen VALUES
 (1, 1, 'Ba Đình'), (2, 1, 'Hoàn Kiếm'), (3, 1, 'Cầu Giấy'), (4, 1, 'Đống Đa'),
 (5, 2, 'Quận 1'), (6, 2, 'Quận 3'), (7, 2, 'Bình Thạnh'),
 (8, 3, 'Hải Châu'), (9, 3, 'Thanh Khê');

INSERT INTO gara (id_gara, ten, ghichu, sdt1, xephang, id_tinhthanh, id_quanhuyen) VALUES
 (1, 'Gara Ô tô Ba Đình', '12 Đội Cấn, Ba Đình, Hà Nội', '0243 8123 456', 4, 1, 1),
 (2, 'Sửa xe máy Hoàn Kiếm', '45 Hàng Bài, Hoàn Kiếm, Hà Nội', '0912 345 678', 3, 1, 2),
 (3, 'Gara Cầu Giấy Auto', '88 Trần Duy Hưng, Cầu Giấy, Hà Nội', '0987 654 321', 5, 1, 3),
 (4, 'Trung tâm bảo dưỡng Đống Đa', '210 Tây Sơn, Đống Đa, Hà Nội', '0243 5566 778', 2, 1, 4),
 (5, 'Gara Sài Gòn Quận 1', '15 Lê Lợi, Quận 1, TP. Hồ Chí Minh', '0283 8221 199', 4, 2, 5),
 (6, 'Honda Quận 3', '300 Nam Kỳ Khởi Nghĩa, Quận 3, TP. Hồ Chí Minh', '0909 111 222', 3, 2, 6),
 (7, 'Gara Bình Thạnh', '77 Xô Viết Nghệ Tĩnh, Bình Thạnh, TP. Hồ Chí Minh', '0938 333 444', 1, 2, 7),
 (8, 'Gara Đà Nẵng Hải Châu', '5 Nguyễn Văn Linh, Hải Châu, Đà Nẵng', '0236 3888 999', 5, 3, 8),
 (9, 'Sửa xe Thanh Khê', '120 Điện Biên Phủ, Thanh Khê, Đà Nẵng', '0905 777 888', 0, 3, 9);

INSERT INTO tintuc (id_tintuc, tieude, noidung, anh, time) VALUES
 (1, 'Chào mừng đến với MyVehicles', 'Quản lý phương tiện, bảo dưỡng và chi tiêu của bạn ở một nơi.', '', '2025-01-01T08:00:00'),
 (2, 'Nhắc lịch đăng kiểm', 'Hãy kiểm tra hạn đăng kiểm và phí đường bộ của xe trước khi hết hạn.', '', '2025-03-15T09:30:00'),
 (3, 'Bảo dưỡng định kỳ', 'Thay dầu đúng hạn giúp động cơ bền hơn và tiết kiệm nhiên liệu.', '', '2025-05-20T07:45:00');

INSERT INTO loaitintuc VALUES
 (1, 'Tắc đường', 'Traffic jam'),
 (2, 'Tai nạn giao thông', 'Traffic accident'),
 (3, 'Camera giao thông', 'Traffic camera'),
 (4, 'Bắn tốc độ', 'Speed check'),
 (5, 'Thổi nồng độ cồn', 'Alcohol checkpoint'),
 (6, 'Chú ý xe hỏng', 'Broken-down vehicle'),
 (7, 'Đường ngập', 'Flooded road'),
 (8, 'Đường xấu', 'Bad road');

INSERT INTO dangkiem (bienso, sotemkiemdinh, nhanhieu, tenLoaiXe, sokhung, somay, kichthuocbao, kichthuocthunghang,
  khoiluongbanthan, khoiluonghanghoachuyencho, songuoingoi, khoiluongtoanbo, sotruc_chieudaicoso, khoiluongkeotheo,
  ngaykiemdinh, donvikiemdinh, hankiemdinh, ngaynopphi, donvithuphi, sobienlai, hannopphi, thongbaocoquanchucnang) VALUES
 ('30A-12345', 'KC-9814487', 'TOYOTA VIOS', 'Ô tô con', 'RL4BT9F34K5012345', '2NR-1234567', '4425 x 1730 x 1475 (mm)', '',
  '1075 (kg)', '', '5 chỗ ngồi', '1550 (kg)', '2: 2550 (mm)', '',
  '2025-06-10T00:00:00', 'Trung tâm đăng kiểm 29-01V', '2026-12-09T00:00:00', '2025-06-10T00:00:00', 'Quỹ bảo trì đường bộ Hà Nội', 'BL-0012345', '2026-12-09T00:00:00', ''),
 ('88A-12345', 'KC-9814488', 'HYUNDAI ACCENT', 'Ô tô con', 'MALA851CBKM123456', 'G4LC-AB12345', '4440 x 1729 x 1470 (mm)', '',
  '1098 (kg)', '', '5 chỗ ngồi', '1570 (kg)', '2: 2600 (mm)', '',
  '2024-01-05T00:00:00', 'Trung tâm đăng kiểm 88-01S', '2025-07-04T00:00:00', '2024-01-05T00:00:00', 'Quỹ bảo trì đường bộ Vĩnh Phúc', 'BL-0088123', '2025-07-04T00:00:00', 'Quá hạn đăng kiểm'),
 ('51G-67890', 'KC-1234567', 'FORD RANGER', 'Ô tô tải (pick up cabin kép)', 'MNCLSFE40JW123456', 'P5AT-1234567', '5362 x 1860 x 1830 (mm)', '1549 x 1560 x 511 (mm)',
  '2045 (kg)', '705 (kg)', '5 chỗ ngồi', '3200 (kg)', '2: 3220 (mm)', '750 (kg)',
  '2025-02-20T00:00:00', 'Trung tâm đăng kiểm 50-05V', '2026-02-19T00:00:00', '2025-02-20T00:00:00', 'Quỹ bảo trì đường bộ TP. HCM', 'BL-0511234', '2026-02-19T00:00:00', '');

INSERT INTO thongbao (id, id_user, trangthai) VALUES (1, 1, 1);
